/* Sample data for the example site: a portal whose alias is the site's address, a tab with a parent, a Property Agent
   module on it with its settings, custom fields, property types and a few properties with values. */

REPLACE INTO {databaseOwner}{objectQualifier}PortalAlias (PortalAliasID, PortalID, HTTPAlias) VALUES (1, 0, '{siteAlias}');
REPLACE INTO {databaseOwner}{objectQualifier}Tabs (TabID, PortalID, TabName, ParentId) VALUES (50, 0, 'Real Estate', NULL), (55, 0, 'Listings', 50);
REPLACE INTO {databaseOwner}{objectQualifier}Modules (ModuleID, PortalID) VALUES (370, 0);
REPLACE INTO {databaseOwner}{objectQualifier}TabModules (TabID, ModuleID) VALUES (55, 370);
REPLACE INTO {databaseOwner}{objectQualifier}ModuleSettings (ModuleID, SettingName, SettingValue) VALUES
    (370, 'SEOAgentType', 'agentType'), (370, 'SEOPropertyID', 'PropertyID'), (370, 'SEOPropertyTypeID', 'PropertyTypeID'),
    (370, 'ZALNELIX_PropertyAgent_DefaultCustomField', '1');
REPLACE INTO {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_CustomField (CustomFieldID, Name) VALUES (1, 'Title'), (2, 'City');
REPLACE INTO {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_PropertyType (PropertyTypeID, Name) VALUES (1, 'Houses for sale'), (2, 'Apartments');
REPLACE INTO {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_PropertyValue (PropertyID, CustomFieldID, CustomValue) VALUES
    (12, 1, 'Villa in Zürich'), (12, 2, 'Zürich'), (13, 1, 'Garden Flat'), (13, 2, 'Bern'), (14, 2, 'Basel');
