// Replacement for the Microsoft Data Access Application Block (Microsoft.ApplicationBlocks.Data.SqlHelper) over SQL Server:
// the same calls, run through MySqlConnector against MariaDB, which stands in for SQL Server here.
// A stored procedure runs as CALL name(@p0, @p1, ...) with its values by position.
using System.Data;

using MySqlConnector;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        private SqlHelper() { }

        public static object ExecuteScalar(string connectionString, string spName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, CommandType.StoredProcedure, spName, parameterValues).ExecuteScalar();
            }
        }

        public static int ExecuteNonQuery(string connectionString, string spName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return CreateCommand(connection, CommandType.StoredProcedure, spName, parameterValues).ExecuteNonQuery();
            }
        }

        public static IDataReader ExecuteReader(string connectionString, string spName, params object[] parameterValues)
        {
            return ExecuteReader(connectionString, CommandType.StoredProcedure, spName, parameterValues);
        }

        public static IDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText)
        {
            return ExecuteReader(connectionString, commandType, commandText, new object[0]);
        }

        private static IDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, object[] parameterValues)
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            try
            {
                connection.Open();
                // the reader closes its connection when it is closed
                return CreateCommand(connection, commandType, commandText, parameterValues).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, CommandType commandType, string commandText, object[] parameterValues)
        {
            MySqlCommand command = new MySqlCommand(commandText, connection);
            if (commandType == CommandType.StoredProcedure)
            {
                // A null parameterValues array throws here. The Application Block's SqlHelper
                // treats null like no values and calls the procedure without parameters.
                string[] names = new string[parameterValues.Length];
                // Values are not counted against the procedure's parameters here. The Application
                // Block throws ArgumentException when the counts differ.
                for (int i = 0; i < parameterValues.Length; i++)
                {
                    names[i] = "@p" + i;
                    command.Parameters.AddWithValue(names[i], parameterValues[i]);
                }
                command.CommandText = "CALL " + commandText + "(" + string.Join(", ", names) + ")";
            }
            return command;
        }
    }
}
