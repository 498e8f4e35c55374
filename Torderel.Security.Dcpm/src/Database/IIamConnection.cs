/*
 * An opened connection to the IAM database, with its write transaction (null for reading). Disposing
 * it without a commit rolls the transaction back.
 */
using System;
using System.Data.SqlClient;

namespace Torderel.Security.Iam.Database
{
    public interface IIamConnection : IDisposable
    {
        SqlConnection Connection { get; }

        SqlTransaction Transaction { get; }

        void CommitTransactionForPasswordAdministration();
    }
}
