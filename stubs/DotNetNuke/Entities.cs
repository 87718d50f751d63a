// Stand-in for DotNetNuke: portal aliases, tabs, users and module settings, read from DNN's tables.
using System;
using System.Collections;
using System.Data;

namespace DotNetNuke.Entities.Portals
{
    public class PortalAliasInfo
    {
        public int PortalID { get; set; }
    }

    public class PortalSettings
    {
        public static PortalAliasInfo GetPortalAliasInfo(string PortalAlias)
        {
            DataTable table = DnnData.Select("SELECT PortalID FROM {databaseOwner}{objectQualifier}PortalAlias WHERE HTTPAlias = @p0", PortalAlias);
            if (table.Rows.Count == 0)
            {
                return null;
            }
            return new PortalAliasInfo { PortalID = Convert.ToInt32(table.Rows[0]["PortalID"]) };
        }
    }
}

namespace DotNetNuke.Entities.Tabs
{
    public class TabInfo
    {
        public TabInfo()
        {
            TabID = -1;
            TabName = "";
            ParentId = -1;
            PortalID = -1;
        }

        public int TabID { get; set; }
        public string TabName { get; set; }
        public int ParentId { get; set; }
        public int PortalID { get; set; }
    }

    public class TabController
    {
        private const string SelectTabs = "SELECT TabID, TabName, ParentId, PortalID FROM {databaseOwner}{objectQualifier}Tabs";

        public ArrayList GetAllTabs()
        {
            ArrayList tabs = new ArrayList();
            foreach (DataRow row in DnnData.Select(SelectTabs).Rows)
            {
                tabs.Add(CreateTab(row));
            }
            return tabs;
        }

        public TabInfo GetTab(int TabId)
        {
            DataTable table = DnnData.Select(SelectTabs + " WHERE TabID = @p0", TabId);
            return table.Rows.Count == 0 ? null : CreateTab(table.Rows[0]);
        }

        /// <summary>
        /// PortalId and ignoreCache are ignored here. DNN's TabController finds the tab within that
        /// portal and reads it from its cache unless ignoreCache is true.
        /// </summary>
        public TabInfo GetTab(int TabId, int PortalId, bool ignoreCache)
        {
            return GetTab(TabId);
        }

        private static TabInfo CreateTab(DataRow row)
        {
            TabInfo tab = new TabInfo();
            tab.TabID = Convert.ToInt32(row["TabID"]);
            tab.TabName = row["TabName"].ToString();
            tab.ParentId = row.IsNull("ParentId") ? -1 : Convert.ToInt32(row["ParentId"]);
            tab.PortalID = Convert.ToInt32(row["PortalID"]);
            return tab;
        }
    }
}

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        public string Username { get; set; }
    }

    public class UserController
    {
        /// <summary>
        /// portalId and isHydrated are ignored, and only Username is filled. DNN's UserController
        /// returns the full UserInfo for that user within that portal.
        /// </summary>
        public static UserInfo GetUser(int portalId, int userId, bool isHydrated)
        {
            DataTable table = DnnData.Select("SELECT Username FROM {databaseOwner}{objectQualifier}Users WHERE UserID = @p0", userId);
            return table.Rows.Count == 0 ? null : new UserInfo { Username = table.Rows[0]["Username"].ToString() };
        }
    }
}

namespace DotNetNuke.Entities.Modules
{
    public class ModuleController
    {
        public Hashtable GetModuleSettings(int ModuleId)
        {
            Hashtable settings = new Hashtable();
            foreach (DataRow row in DnnData.Select("SELECT SettingName, SettingValue FROM {databaseOwner}{objectQualifier}ModuleSettings WHERE ModuleID = @p0", ModuleId).Rows)
            {
                settings[row["SettingName"]] = row["SettingValue"];
            }
            return settings;
        }

        public void UpdateModuleSetting(int ModuleId, string SettingName, string SettingValue)
        {
            DnnData.Execute("INSERT INTO {databaseOwner}{objectQualifier}ModuleSettings (ModuleID, SettingName, SettingValue) VALUES (@p0, @p1, @p2) "
                + "ON DUPLICATE KEY UPDATE SettingValue = @p2", ModuleId, SettingName, SettingValue);
        }
    }
}
