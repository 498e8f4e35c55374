using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Torderel.SqlServer;

namespace Torderel.Security.Tests.Dcpm
{
    /// <summary>
    /// Starts the SQL Server replacement (stubs/SqlServer) on a free loopback port with a new temporary
    /// database made from Torderel.Security.Dcpm's schema, and stops it.
    /// </summary>
    public sealed class SqlServerReplacement : IDisposable
    {
        private readonly string databaseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private readonly TcpListener listener;

        public SqlServerReplacement()
        {
            listener = Program.Start(0, databaseFile,
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", "u_iam_rz_passwords.sql"));
            ConnectionString = "Data Source=127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + ";User ID=sa;Password=test";
        }

        public string ConnectionString { get; }

        /// <summary>
        /// Runs a statement with its parameters (name, value, name, value, ...); returns the first value read.
        /// </summary>
        public object Execute(string statement, params object[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = new SqlCommand(statement, connection))
            {
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                }
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            SqlConnection.ClearAllPools();
            File.Delete(databaseFile);
        }
    }
}
