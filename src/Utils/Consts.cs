/*
 * Defines the string names shared across the plugin: cache keys used by CacheUtils, the tab
 * setting names queried for SEO values, and default values for those settings.
 */
using System;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Utils
{
    /// <summary>
    /// Contains only static fields; being abstract with a protected constructor, it is not
    /// instantiated directly.
    /// </summary>
    public abstract class Consts
    {
        protected Consts() { }

        public static String _c_ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER = "ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER";

        public static string _c_ZALNELIX_PropertyAgent_CacheTabs = "ZALNELIX_PropertyAgent_CacheTabs";

        public static string _c_ZALNELIX_PropertyAgent_TabsProtalAlias_Cache = "ZALNELIX_PropertyAgent_TabsProtalAlias_Cache";

        /// <summary>
        /// Used as a prefix; CacheUtils appends the setting name and portal ID to form one key per
        /// setting.
        /// </summary>
        public static string _c_ZALNELIX_PropertyAgent_ModuleSettings_Cache = "ZALNELIX_PropertyAgent_ModuleSettings_Cache";

        public static string _c_ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache = "ZALNELIX_PropertyAgent_TabsSEOPropertyID_Cache";

        public static string _c_ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache = "ZALNELIX_PropertyAgent_TabsSEOPropertyTypeID_Cache";

        public static string _c_ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache = "ZALNELIX_PropertyAgent_TabsSEOAgentType_Cache";

        public static string _c_ZALNELIX_PropertyAgent_DefaultCustomField = "ZALNELIX_PropertyAgent_DefaultCustomField";

        /// <summary>
        /// Setting names passed to GetSettingsByTabs; each pairs with a cache key above.
        /// </summary>
        public static string _c_SEOAgentType = "SEOAgentType";
        public static string _c_SEOPropertyID = "SEOPropertyID";
        public static string _c_SEOPropertyTypeID = "SEOPropertyTypeID";

        /// <summary>
        /// Default values for the three settings above, in the same order.
        /// </summary>
        public static string _c_SEOAgentType_DefValue = "agentType";
        public static string _c_SEOPropertyID_DefValue = "PropertyID";
        public static string _c_SEOPropertyTypeID_DefValue = "PropertyTypeID";
    }
}
