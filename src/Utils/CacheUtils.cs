/*
 * Lazily loads lookup tables keyed by tab ID (all tabs, portal domain aliases, and three per-tab
 * SEO settings), plus single module settings, and keeps each in the ASP.NET cache for one hour.
 * Every method follows the same path: read its cache key and return on a hit, otherwise query
 * DotNetNuke or the plugin DataProvider, store the result, then answer from it. Cache keys and
 * setting names come from Consts. All methods read HttpContext.Current, so they must run inside a
 * live web request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using System.Web.Caching;
using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;
using DotNetNuke.Common;
using DotNetNuke.Entities.Tabs;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Utils
{
    /// <summary>
    /// Has only static members, and being abstract it is not instantiated directly.
    /// </summary>
    public abstract class CacheUtils
    {

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static TabInfo GetTab(int tabId)
        {
            // Starts empty so the miss path has somewhere to collect tabs; on a cache hit it is
            // replaced by the cached dictionary.
            var dicTabs = new Dictionary<string, TabInfo>();

            // Keys are the decimal text of the tab ID, so tab 57 is stored and looked up as "57".
            var sTabId = tabId.ToString();

            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_CacheTabs] != null)
            {
                // The cached dictionary object is shared by every request and is read in place
                // here.
                dicTabs = (Dictionary<string, TabInfo>)(HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_CacheTabs]);
                // If the cache entry exists but lacks this tab, nothing is reloaded; control falls
                // to the empty TabInfo at the end until the hour-long entry expires.
                if (dicTabs.ContainsKey(sTabId))
                {
                    return dicTabs[sTabId];
                }
            }
            else
            {
                var tc = new TabController();
                var tabs = tc.GetAllTabs();

                // Every tab from GetAllTabs is added; Dictionary.Add throws if two tabs share a
                // TabID.
                foreach (TabInfo t in tabs)
                {
                    dicTabs.Add(t.TabID.ToString(), t);
                }

                // Absolute expiry one hour from now; the TimeSpan.Zero sliding argument below
                // means reads do not extend it.
                var tm = DateTime.Now.AddMinutes(60);
                // Checked again because another request may have filled the key since the first
                // read; Cache.Add would keep that existing entry in any case.
                if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_CacheTabs] == null)
                {
                    HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_CacheTabs, dicTabs, null, tm,
                        TimeSpan.Zero, CacheItemPriority.High, null);
                }

                // Answers from the freshly built dictionary, so the first caller does not need a
                // second cache read.
                if (dicTabs.ContainsKey(sTabId))
                {
                    return dicTabs[sTabId];
                }
            }

            // An unknown tab yields a new, empty TabInfo rather than null, so callers must inspect
            // its fields to detect a miss.
            return new TabInfo();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static string ReturnPortalAliasByTabId(int tabId)
        {
            var dicPortalAliasByTabId = new Dictionary<string, string>();

            var sTabId = tabId.ToString();

            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsProtalAlias_Cache] != null)
            {
                dicPortalAliasByTabId = (Dictionary<string, string>)(HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsProtalAlias_Cache]);
                if (dicPortalAliasByTabId.ContainsKey(sTabId))
                {
                    return dicPortalAliasByTabId[sTabId];
                }
            }
            else
            {
                var dr = DataProvider.Instance().ZalneLix_PropertyAgent_GetDomainAliasByTabs();
                // The reader becomes a DataTable so rows can be read by column name; each row must
                // have TabID and DomainAlias columns.
                var dt = Globals.ConvertDataReaderToDataTable(dr);

                foreach (DataRow rw in dt.Rows)
                {
                    // Add throws on a repeated TabID, unlike the SEO lookups below, which keep the
                    // first row.
                    dicPortalAliasByTabId.Add(rw["TabID"].ToString(), rw["DomainAlias"].ToString());
                }

                var tm = DateTime.Now.AddMinutes(60);
                if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsProtalAlias_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_TabsProtalAlias_Cache, dicPortalAliasByTabId, null,
                        tm, TimeSpan.Zero, CacheItemPriority.High, null);
                }

                if (dicPortalAliasByTabId.ContainsKey(sTabId))
                {
                    return dicPortalAliasByTabId[sTabId];
                }
            }

            return "";
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2")]
        public static string GetModuleSettings(string pSettingName, string pDefaultValue, int pPortalId)
        {
            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_ModuleSettings_Cache + pSettingName + pPortalId] != null)
            {
                // The stored value is the string put in below, so ToString returns it unchanged.
                return HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_ModuleSettings_Cache + pSettingName + pPortalId].ToString();
            }

            // The default goes to the stored procedure, and whatever comes back is cached for the
            // hour; pDefaultValue is not part of the key, so later calls with a different default
            // get the cached value.
            var sRetVal = DataProvider.Instance().ZalneLix_PropertyAgent_GetModuleSetting(pSettingName, pDefaultValue, pPortalId);

            var tm = DateTime.Now.AddMinutes(60);
            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_ModuleSettings_Cache + pSettingName + pPortalId] == null)
            {
                HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_ModuleSettings_Cache + pSettingName + pPortalId, sRetVal, null,
                tm, TimeSpan.Zero, CacheItemPriority.High, null);
            }

            return sRetVal;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static string ReturnSEOPropertyIDByTabId(int tabId)
        {
            var dicSEOPropertyIDByTabId = new Dictionary<string, string>();

            var sTabId = tabId.ToString();

            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache] != null)
            {
                dicSEOPropertyIDByTabId = (Dictionary<string, string>)(HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache]);
                if (dicSEOPropertyIDByTabId.ContainsKey(sTabId))
                {
                    return dicSEOPropertyIDByTabId[sTabId];
                }
            }
            else
            {
                // Fetches every tab's value for the single setting named by
                // Consts._c_SEOPropertyID.
                var dr = DataProvider.Instance().ZalneLix_PropertyAgent_GetSettingsByTabs(Consts._c_SEOPropertyID);
                var dt = Globals.ConvertDataReaderToDataTable(dr);

                foreach (DataRow rw in dt.Rows)
                {
                    // Only the first row per TabID is kept, so repeated rows from the query do not
                    // throw, and row order decides which value wins.
                    if (!dicSEOPropertyIDByTabId.ContainsKey(rw["TabID"].ToString()))
                    {
                        dicSEOPropertyIDByTabId.Add(rw["TabID"].ToString(), rw["SettingValue"].ToString());
                    }
                }

                var tm = DateTime.Now.AddMinutes(60);
                if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache, dicSEOPropertyIDByTabId, null,
                        tm, TimeSpan.Zero, CacheItemPriority.High, null);
                }

                if (dicSEOPropertyIDByTabId.ContainsKey(sTabId))
                {
                    return dicSEOPropertyIDByTabId[sTabId];
                }
            }

            // An empty string means the tab has no such setting; no default from Consts is
            // substituted here.
            return "";
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static string ReturnSEOPropertyTypeIDByTabId(int tabId)
        {
            var dicSEOPropertyTypeIDByTabId = new Dictionary<string, string>();

            var sTabId = tabId.ToString();

            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache] != null)
            {
                dicSEOPropertyTypeIDByTabId = (Dictionary<string, string>)(HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache]);
                if (dicSEOPropertyTypeIDByTabId.ContainsKey(sTabId))
                {
                    return dicSEOPropertyTypeIDByTabId[sTabId];
                }
            }
            else
            {
                var dr = DataProvider.Instance().ZalneLix_PropertyAgent_GetSettingsByTabs(Consts._c_SEOPropertyTypeID);
                var dt = Globals.ConvertDataReaderToDataTable(dr);

                foreach (DataRow rw in dt.Rows)
                {
                    if (!dicSEOPropertyTypeIDByTabId.ContainsKey(rw["TabID"].ToString()))
                    {
                        dicSEOPropertyTypeIDByTabId.Add(rw["TabID"].ToString(), rw["SettingValue"].ToString());
                    }
                }

                var tm = DateTime.Now.AddMinutes(60);
                if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache, dicSEOPropertyTypeIDByTabId, null,
                        tm, TimeSpan.Zero, CacheItemPriority.High, null);
                }

                if (dicSEOPropertyTypeIDByTabId.ContainsKey(sTabId))
                {
                    return dicSEOPropertyTypeIDByTabId[sTabId];
                }
            }

            return "";
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static string ReturnSEOAgentTypeByTabId(int tabId)
        {
            var dicSEOAgentTypeByTabId = new Dictionary<string, string>();

            var sTabId = tabId.ToString();

            if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache] != null)
            {
                dicSEOAgentTypeByTabId = (Dictionary<string, string>)(HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache]);
                if (dicSEOAgentTypeByTabId.ContainsKey(sTabId))
                {
                    return dicSEOAgentTypeByTabId[sTabId];
                }
            }
            else
            {
                var dr = DataProvider.Instance().ZalneLix_PropertyAgent_GetSettingsByTabs(Consts._c_SEOAgentType);
                var dt = Globals.ConvertDataReaderToDataTable(dr);

                foreach (DataRow rw in dt.Rows)
                {
                    if (!dicSEOAgentTypeByTabId.ContainsKey(rw["TabID"].ToString()))
                    {
                        dicSEOAgentTypeByTabId.Add(rw["TabID"].ToString(), rw["SettingValue"].ToString());
                    }
                }

                var tm = DateTime.Now.AddMinutes(60);
                if (HttpContext.Current.Cache[Consts._c_ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache] == null)
                {
                    HttpContext.Current.Cache.Add(Consts._c_ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache, dicSEOAgentTypeByTabId, null,
                        tm, TimeSpan.Zero, CacheItemPriority.High, null);
                }

                if (dicSEOAgentTypeByTabId.ContainsKey(sTabId))
                {
                    return dicSEOAgentTypeByTabId[sTabId];
                }
            }

            return "";
        }
    }
}
