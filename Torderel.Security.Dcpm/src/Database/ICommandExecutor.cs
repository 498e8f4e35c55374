/*
 * Runs SQL commands.
 */
using System.Data;
using System.Data.SqlClient;

namespace Torderel.Security.Iam.Database
{
    /// <summary>
    /// Lets callers run commands through an interface; CommandExecutor simply forwards each call to
    /// the command itself.
    /// </summary>
    public interface ICommandExecutor
    {
        IDataReader ExecuteReader(SqlCommand command);

        int ExecuteNonQuery(SqlCommand command);
    }
}
