// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (the project's fork of the Data Access Application
// Block with a command timeout on each call), which can't be had here: only the overloads the server calls.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
    public static class SqlHelper
    {
        /// <summary>
        /// SQL, выполняемый перед каждой командой (настройка SqlInitCommand)
        /// </summary>
        public static string PreSqlCommand { get; set; }

        private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, SqlParameter[] commandParameters)
        {
            // A null connection fails here with NullReferenceException, whereas the public Data
            // Access Application Block throws ArgumentNullException before doing anything.
            if (connection.State != ConnectionState.Open)
            {
                // A passed SqlConnection that was closed on entry is opened here and stays open
                // after ExecuteDataset, ExecuteNonQuery or ExecuteScalar return. The public Data
                // Access Application Block closes a connection it had to open itself.
                connection.Open();
            }
            if (!string.IsNullOrEmpty(PreSqlCommand))
            {
                using (SqlCommand preCommand = new SqlCommand(PreSqlCommand, connection))
                {
                    preCommand.CommandTimeout = commandTimeout;
                    preCommand.ExecuteNonQuery();
                }
            }
            SqlCommand command = new SqlCommand(commandText, connection);
            command.CommandType = commandType;
            command.CommandTimeout = commandTimeout;
            if (commandParameters != null)
            {
                foreach (SqlParameter parameter in commandParameters)
                {
                    if (parameter.Value == null && (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput))
                    {
                        parameter.Value = System.DBNull.Value;
                    }
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }

        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                return ExecuteDataset(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters))
            {
                DataSet result = new DataSet();
                new SqlDataAdapter(command).Fill(result);
                command.Parameters.Clear();
                return result;
            }
        }

        public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                return ExecuteNonQuery(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        public static int ExecuteNonQuery(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters))
            {
                int result = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return result;
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                return ExecuteScalar(connection, commandType, commandText, commandTimeout, commandParameters);
            }
        }

        public static object ExecuteScalar(SqlConnection connection, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            using (SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters))
            {
                object result = command.ExecuteScalar();
                command.Parameters.Clear();
                return result;
            }
        }

        /// <summary>
        /// Читатель закрывает созданное для него соединение
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, int commandTimeout, params SqlParameter[] commandParameters)
        {
            SqlConnection connection = new SqlConnection(connectionString);
            try
            {
                SqlCommand command = PrepareCommand(connection, commandType, commandText, commandTimeout, commandParameters);
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Close();
                throw;
            }
        }
    }
}
