// Stand-in for DotNetNuke's own data access: runs SQL against DNN's tables through the data provider
// configured in web.config ({databaseOwner} and {objectQualifier} replaced as DNN does).
using System.Configuration;
using System.Data;

using DotNetNuke.Framework.Providers;
using MySqlConnector;

namespace DotNetNuke
{
    internal static class DnnData
    {
        internal static DataTable Select(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
            {
                DataTable table = new DataTable();
                table.Load(CreateCommand(connection, sql, values).ExecuteReader());
                return table;
            }
        }

        internal static void Execute(string sql, params object[] values)
        {
            using (MySqlConnection connection = Open())
            {
                CreateCommand(connection, sql, values).ExecuteNonQuery();
            }
        }

        private static MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(ConfigurationManager.AppSettings[DataProvider.Attributes["connectionStringName"]]);
            connection.Open();
            return connection;
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string sql, object[] values)
        {
            string owner = DataProvider.Attributes["databaseOwner"];
            string qualifier = DataProvider.Attributes["objectQualifier"];
            sql = sql.Replace("{databaseOwner}", owner == "" || owner.EndsWith(".") ? owner : owner + ".")
                .Replace("{objectQualifier}", qualifier == "" || qualifier.EndsWith("_") ? qualifier : qualifier + "_");
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        private static Provider DataProvider
        {
            get
            {
                ProviderConfiguration configuration = ProviderConfiguration.GetProviderConfiguration("data");
                return (Provider)configuration.Providers[configuration.DefaultProvider];
            }
        }
    }
}
