/*
 * Runs SQL commands on their connection: the rows read, or the number of rows affected.
 */
using System.Data;
using System.Data.SqlClient;

namespace Torderel.Security.Iam.Database
{
    public class CommandExecutor : ICommandExecutor
    {
        public IDataReader ExecuteReader(SqlCommand command)
        {
            return command.ExecuteReader();
        }

        public int ExecuteNonQuery(SqlCommand command)
        {
            return command.ExecuteNonQuery();
        }
    }
}
