/*
 * SQL Server data access for the plugin on DotNetNuke. The constructor reads the default "data"
 * provider from configuration to get the connection string, object qualifier and database owner.
 * Each override then runs a stored procedure whose name is owner + qualifier + base name, through
 * the Application Blocks SqlHelper. Values are matched to the procedure's parameters by position.
 * The custom field list is the one query built as inline SQL text. Reader-returning methods hand
 * an open IDataReader to the caller, who must close it.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Framework.Providers;

using Microsoft.ApplicationBlocks.Data;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Data
{
    public class SqlDataProvider : DataProvider
    {

        #region Constructor

        public const string MPROVIDERTYPE = "data";
        /// <summary>
        /// Loaded once per instance when it is created, before the constructor body runs, so the
        /// constructor can read the provider list from it.
        /// </summary>
        public ProviderConfiguration _mProviderConfiguration = ProviderConfiguration.GetProviderConfiguration(MPROVIDERTYPE);
        public string _mConnectionString;
        public string _mProviderPath;
        public string _mObjectQualifier;
        public string _mDatabaseOwner;

        public SqlDataProvider()
        {

            // Read the configuration specific information for this provider
            Provider objProvider = ((Provider)(_mProviderConfiguration.Providers[_mProviderConfiguration.DefaultProvider]));

            //Read the attributes for this provider

            //Get Connection string from web.config
            _mConnectionString = objProvider.Attributes["connectionString"];

            // When a connectionStringName attribute is set and that appSettings key holds a value,
            // it replaces the connectionString attribute read above.
            if (objProvider.Attributes["connectionStringName"] != "")
            {
                if (System.Configuration.ConfigurationSettings.AppSettings[objProvider.Attributes["connectionStringName"]] != "")
                    _mConnectionString = System.Configuration.ConfigurationSettings.AppSettings[objProvider.Attributes["connectionStringName"]];
            }

            _mProviderPath = objProvider.Attributes["providerPath"];
            _mObjectQualifier = objProvider.Attributes["objectQualifier"];

            // Normalises the prefixes so they can be concatenated directly. For owner "dbo" and
            // qualifier "dnn" the procedure name becomes
            // "dbo.dnn_ZalneLix_PropertyAgent_FreeUrlRulesAdd". Empty values add nothing, and
            // values already ending in "." or "_" are kept as they are.
            if (_mObjectQualifier != "" & _mObjectQualifier.EndsWith("_") == false)
            {
                _mObjectQualifier += "_";
            }

            _mDatabaseOwner = objProvider.Attributes["databaseOwner"];

            if (_mDatabaseOwner != "" & _mDatabaseOwner.EndsWith(".") == false)
            {
                _mDatabaseOwner += ".";
            }

        }
        #endregion

        #region Properties

        public string ConnectionString
        {
            get { return _mConnectionString; }
        }

        public string ProviderPath
        {
            get { return _mProviderPath; }
        }

        public string ObjectQualifier
        {
            get { return _mObjectQualifier; }
        }

        public string DatabaseOwner
        {
            get { return _mDatabaseOwner; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Turns the DotNetNuke Null placeholder values into DBNull.Value so they can be sent as
        /// SQL parameters. Other values pass through.
        /// </summary>
        public object GetNull(object field)
        {
            return DotNetNuke.Common.Utilities.Null.GetNull(field, DBNull.Value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// ExecuteScalar reads the first column of the first row. Convert.ToString turns a null
        /// result into an empty string.
        /// </summary>
        public override string ZalneLix_PropertyAgent_GetCategoryNameEx(int categoryId)
        {
            return Convert.ToString(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetCategoryNameEx", new object[] { categoryId }));
        }

        /// <summary>
        /// The procedure is expected to return the new record's identity as a scalar. The rules
        /// controller's Add passes this on as the new primary key.
        /// </summary>
        public override int ZalneLix_PropertyAgent_FreeUrlRulesAdd(string Url, string UrlRewrite, int TabId)
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesAdd", Url, UrlRewrite, TabId));
        }

        public override void ZalneLix_PropertyAgent_FreeUrlRulesUpdate(int CatRuleId, string Url, string UrlRewrite, int TabId)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesUpdate", CatRuleId, Url, UrlRewrite, TabId);
        }

        public override void ZalneLix_PropertyAgent_FreeUrlRulesDelete(int CatRuleId)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesDelete", CatRuleId);
        }

        /// <summary>
        /// The returned reader keeps its connection open until disposed, which is why the rules
        /// controller wraps each call in a using block.
        /// </summary>
        public override IDataReader ZalneLix_PropertyAgent_FreeUrlRulesGet(int CatRuleId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesGet", CatRuleId);
        }

        public override int ZalneLix_PropertyAgent_FreeUrlRulesCountAll()
        {
            // If the procedure returns no row, ExecuteScalar gives null and Convert.ToInt32 turns
            // it into 0.
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesCountAll"));
        }

        public override IDataReader ZalneLix_PropertyAgent_FreeUrlRulesGetAll()
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesGetAll");
        }

        /// <summary>
        /// Used both by the rules controller and by the settings screen's delete button.
        /// </summary>
        public override void ZalneLix_PropertyAgent_FreeUrlRulesDeleteAll()
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesDeleteAll");
        }

        public override IDataReader ZalneLix_PropertyAgent_FreeUrlRules_GetByUrlRewrite(string UrlRewrite)
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRules_GetByUrlRewrite", UrlRewrite);
        }

        public override IDataReader ZalneLix_PropertyAgent_FreeUrlRules_GetByUrl(string Url)
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRules_GetByUrl", Url);
        }

        public override IDataReader ZalneLix_PropertyAgent_GetDomainAliasByTabID(int tabId)
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetDomainAliasByTabID", tabId);
        }

        /// <summary>
        /// A null scalar converts to false, so "no row" reads as "does not exist".
        /// </summary>
        public override bool ZalneLix_PropertyAgent_FreeUrlRules_UrlExists(string pUrl, string pUrlRewrite)
        {
            return Convert.ToBoolean(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRules_UrlExists", pUrl, pUrlRewrite));
        }

        public override int ZalneLix_PropertyAgent_GetUrlStructureType()
        {
            return Convert.ToInt32(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetUrlStructureType"));
        }

        /// <summary>
        /// The default value and portal are passed to the procedure, so any fallback to
        /// pDefaultValue happens in the database, not here.
        /// </summary>
        public override string ZalneLix_PropertyAgent_GetModuleSetting(string pSettingName, string pDefaultValue, int pPortalId)
        {
            return Convert.ToString(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetModuleSetting", pSettingName, pDefaultValue, pPortalId));
        }

        public override void ZalneLix_PropertyAgent_FreeUrlRulesDelete_ByUrlRewrite(string urlRewrite)
        {
            SqlHelper.ExecuteNonQuery(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_FreeUrlRulesDelete_ByUrlRewrite", urlRewrite);
        }

        public override string ZalneLix_PropertyAgent_GetPropertyTypeName(int propertytypeid)
        {
            return Convert.ToString(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetPropertyTypeName", new object[] { propertytypeid }));
        }

        /// <summary>
        /// The property ID and the custom field ID are passed in that order, matching the
        /// procedure's parameter order.
        /// </summary>
        public override string ZalneLix_PropertyAgent_GetPropertyValue(int propertyid, int CustomFieldID)
        {
            return Convert.ToString(SqlHelper.ExecuteScalar(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetPropertyValue", new object[] { propertyid, CustomFieldID }));
        }

        public override System.Data.IDataReader ZalneLix_PropertyAgent_GetDomainAliasByTabs()
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetDomainAliasByTabs");
        }

        public override System.Data.IDataReader ZalneLix_PropertyAgent_GetSettingsByTabs(string pSettingName)
        {
            return SqlHelper.ExecuteReader(ConnectionString, DatabaseOwner + ObjectQualifier + "ZalneLix_PropertyAgent_GetSettingsByTabs", pSettingName);
        }

        public override IDataReader ZalneLix_PropertyAgent_GetCustomFieldsList()
        {
            // The table name gets the same owner and qualifier prefix as the procedures. Because
            // this is plain text rather than a procedure, SqlHelper is called with
            // CommandType.Text. The column names match the DataTextField and DataValueField used
            // by the settings drop-down.
            string sql = string.Format("select CustomFieldID, Name from {0}Ventrian_PropertyAgent_CustomField", DatabaseOwner + ObjectQualifier);
            return SqlHelper.ExecuteReader(ConnectionString, CommandType.Text, sql);
        }

        #endregion

    }
}
