/*
 * Opens SqlConnections to the IAM database that the host's settings name (IamDatabase, a connection
 * string); one for writing comes with a transaction.
 */
using System.Data.SqlClient;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Security.Iam.Database
{
    public class IamConnectionManager : IIamConnectionManager
    {
        private readonly string connectionString;

        /// <summary>
        /// Private, so instances come only from GetInstance; every connection this instance opens
        /// uses the one connection string stored here.
        /// </summary>
        private IamConnectionManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Reads the IamDatabase setting from the work item's IConfigurationManager service at this
        /// call, so a later change of the setting does not reach an instance already created.
        /// </summary>
        public static IIamConnectionManager GetInstance(WorkItem workItem)
        {
            return new IamConnectionManager(workItem.Services.Get<IConfigurationManager>(true).GetSetting("IamDatabase"));
        }

        public IIamConnection GetOpenedConnectionForWriting()
        {
            // Builds on the reading path, so this cast holds only while
            // GetOpenedConnectionForReading returns the private IamConnection class.
            IamConnection iamConnection = (IamConnection)GetOpenedConnectionForReading();
            // The transaction begins on the already open connection; the caller must call
            // CommitTransactionForPasswordAdministration before disposing, or disposing rolls the
            // changes back.
            iamConnection.Transaction = iamConnection.Connection.BeginTransaction();
            return iamConnection;
        }

        public IIamConnection GetOpenedConnectionForReading()
        {
            SqlConnection connection = new SqlConnection(connectionString);
            connection.Open();
            // Transaction stays null here, which is what marks a connection opened for reading.
            return new IamConnection { Connection = connection };
        }

        private class IamConnection : IIamConnection
        {
            public SqlConnection Connection { get; set; }

            public SqlTransaction Transaction { get; set; }

            public void CommitTransactionForPasswordAdministration()
            {
                // Valid only on a connection from GetOpenedConnectionForWriting; on a reading
                // connection Transaction is null.
                Transaction.Commit();
            }

            public void Dispose()
            {
                // The transaction is disposed before the connection, which rolls back an
                // uncommitted one; the null check covers reading connections.
                Transaction?.Dispose();
                Connection.Dispose();
            }
        }
    }
}
