/*
 * Defines the plugin's abstract data-access contract for free URL rules, category and property
 * names, domain aliases, module settings and custom fields, plus a static factory that builds the
 * concrete provider by reflection. Instance stores the provider's parameterless constructor in
 * DataCache under a fixed key, so type resolution runs on the first call and again only if that
 * entry is missing. Every call still builds a new provider object from the cached constructor.
 * Failures while resolving the type are rethrown as ApplicationException with the attempted type
 * name. Callers reach the database only through the abstract methods, which a concrete subclass
 * implements.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Framework.Providers;

using Microsoft.ApplicationBlocks.Data;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Data
{
    /// <summary>
    /// The DataProvider is an abstract class that must be inherited by concrete
    /// providers such as SqlDataProvider
    /// </summary>
    public abstract class DataProvider
    {

        #region Shared/Static Methods

        /// <summary>
        /// The Instance method returns an instance of the provider
        /// </summary>
        /// <remarks>
        /// This uses Reflection to create an instance of the provider
        /// using the web.config settings
        /// </remarks>
        public static DataProvider Instance()
        {
            // Builds the Type of the Data Provider class as defined in web.config file
            const string mDataProviderType = "data";
            const string mDataNamespace = "ZalneLix.PropertyAgent.SEOUP.Plugin.Data";
            const string mDataAssemblyName = "ZalneLix.PropertyAgent.SEOUP.Plugin.Data";

            // retrieve data provider constructor from cache
            ConstructorInfo ct = (ConstructorInfo) DataCache.GetCache("ZalneLix.PropertyAgent.SEOUP.Plugin.Data.dataprovider");

            // A null result means the constructor is not cached yet. The code then reads the
            // configuration and runs the reflection lookup, and the result is stored for later
            // calls.
            if (ct == null)
            {
                // only look up the provider constructor if it isn't cached yet
                ProviderConfiguration _providerConfiguration = ProviderConfiguration.GetProviderConfiguration(mDataProviderType);

                // This is declared outside the try so the catch message can name the type being
                // loaded. It stays null if building the name fails first.
                string _providerType = null;
                try
                {
                    _providerType = mDataNamespace + "." + _providerConfiguration.DefaultProvider + ", " + mDataNamespace + "." + _providerConfiguration.DefaultProvider;
                    _providerType = "ZalneLix.PropertyAgent.SEOUP.Plugin.Data.SqlDataProvider, ZalneLix.PropertyAgent.SEOUP.Plugin";

                    // Passing true makes a missing type or assembly throw instead of returning
                    // null. The catch below wraps that error.
                    Type t = Type.GetType(_providerType, true);
                    // Looks up the public constructor that takes no arguments. This matches the
                    // argument-less Invoke call at the end of the method.
                    ct = t.GetConstructor(Type.EmptyTypes);
                    // The constructor is cached rather than a provider instance, so later calls
                    // skip configuration and reflection but still get their own object.
                    DataCache.SetCache("ZalneLix.PropertyAgent.SEOUP.Plugin.Data.dataprovider", ct); //no expiration
                }
                catch (Exception ex)
                {
                    // Any failure inside the try, including a configuration read that yields no
                    // default provider, is reported with the type name reached so far.
                    throw new ApplicationException("Could not load data provider " + _providerType, ex);
                }
            }

            // Invoke with a null argument array runs the parameterless constructor and returns a
            // new provider on each call.
            return (DataProvider)(ct.Invoke(null));
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Concrete providers implement these members. Queries that return rows hand back an
        /// IDataReader, and single values come back as strings, ints or bools.
        /// </summary>
        public abstract string ZalneLix_PropertyAgent_GetCategoryNameEx(int categoryId);
        public abstract int ZalneLix_PropertyAgent_FreeUrlRulesAdd(string Url, string UrlRewrite, int TabId);
        public abstract void ZalneLix_PropertyAgent_FreeUrlRulesUpdate(int CatRuleId, string Url, string UrlRewrite, int TabId);
        public abstract void ZalneLix_PropertyAgent_FreeUrlRulesDelete(int CatRuleId);
        public abstract IDataReader ZalneLix_PropertyAgent_FreeUrlRulesGet(int CatRuleId);
        public abstract int ZalneLix_PropertyAgent_FreeUrlRulesCountAll();
        public abstract IDataReader ZalneLix_PropertyAgent_FreeUrlRulesGetAll();
        public abstract void ZalneLix_PropertyAgent_FreeUrlRulesDeleteAll();
        public abstract IDataReader ZalneLix_PropertyAgent_FreeUrlRules_GetByUrlRewrite(string UrlRewrite);
        public abstract IDataReader ZalneLix_PropertyAgent_FreeUrlRules_GetByUrl(string Url);
        public abstract IDataReader ZalneLix_PropertyAgent_GetDomainAliasByTabID(int tabId);
        public abstract bool ZalneLix_PropertyAgent_FreeUrlRules_UrlExists(string pUrl, string pUrlRewrite);        
        public abstract int ZalneLix_PropertyAgent_GetUrlStructureType();
        public abstract string ZalneLix_PropertyAgent_GetModuleSetting(string pSettingName, string pDefaultValue, int pPortalId);

        public abstract void ZalneLix_PropertyAgent_FreeUrlRulesDelete_ByUrlRewrite(string urlRewrite);
        public abstract string ZalneLix_PropertyAgent_GetPropertyTypeName(int propertytypeid);
        public abstract string ZalneLix_PropertyAgent_GetPropertyValue(int propertyid, int CustomFieldID);
        public abstract System.Data.IDataReader ZalneLix_PropertyAgent_GetDomainAliasByTabs();
        public abstract System.Data.IDataReader ZalneLix_PropertyAgent_GetSettingsByTabs(string pSettingName);

        public abstract IDataReader ZalneLix_PropertyAgent_GetCustomFieldsList();

        #endregion

    }
}
