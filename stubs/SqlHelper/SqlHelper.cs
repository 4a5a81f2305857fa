// Stand-in for SqlHelper of the data access application block, which no package registry serves here.
// It runs the caller's stored procedure on MariaDB through MySqlConnector, with the connection string of
// the SqlConnection it is handed.
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MySqlConnector;

public static class SqlHelper
{
    public static DataSet ExecuteDataset(SqlConnection connection, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
    {
        // SQL Server's "WelbeNia..SPClassWiseReport" is "WelbeNia.SPClassWiseReport" to MariaDB.
        using (MySqlConnection con = new MySqlConnection(connection.ConnectionString))
        using (MySqlCommand cmd = new MySqlCommand(commandText.Replace("..", "."), con) { CommandType = commandType })
        {
            con.Open();

            // MariaDB wants every parameter of the procedure; one the caller leaves out goes as NULL, as
            // SQL Server's default would.
            MySqlCommandBuilder.DeriveParameters(cmd);
            foreach (MySqlParameter p in cmd.Parameters)
            {
                SqlParameter given = commandParameters.FirstOrDefault(c => string.Equals(c.ParameterName.TrimStart('@'), p.ParameterName.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                p.Value = given != null ? given.Value : DBNull.Value;
            }

            DataSet ds = new DataSet();
            new MySqlDataAdapter(cmd).Fill(ds);
            return ds;
        }
    }
}
