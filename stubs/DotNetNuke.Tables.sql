/* Stand-in for DotNetNuke's and Ventrian Property Agent's schema: only the tables and columns that the plug-in's
   stored procedures and the DotNetNuke stand-in read. Tokens as in DNN's scripts, replaced when it is loaded. */

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}PortalAlias (
    PortalAliasID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PortalID INT NOT NULL,
    HTTPAlias NVARCHAR(200) NOT NULL UNIQUE
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Tabs (
    TabID INT NOT NULL PRIMARY KEY,
    PortalID INT NOT NULL,
    TabName NVARCHAR(50) NOT NULL,
    ParentId INT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Modules (
    ModuleID INT NOT NULL PRIMARY KEY,
    PortalID INT NOT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}TabModules (
    TabID INT NOT NULL,
    ModuleID INT NOT NULL,
    PRIMARY KEY (TabID, ModuleID)
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}ModuleSettings (
    ModuleID INT NOT NULL,
    SettingName NVARCHAR(50) NOT NULL,
    SettingValue NVARCHAR(2000) NOT NULL,
    PRIMARY KEY (ModuleID, SettingName)
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}HostSettings (
    SettingName NVARCHAR(50) NOT NULL PRIMARY KEY,
    SettingValue NVARCHAR(256) NOT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Users (
    UserID INT NOT NULL PRIMARY KEY,
    Username NVARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_CustomField (
    CustomFieldID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_PropertyType (
    PropertyTypeID INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS {databaseOwner}{objectQualifier}Ventrian_PropertyAgent_PropertyValue (
    PropertyID INT NOT NULL,
    CustomFieldID INT NOT NULL,
    CustomValue NVARCHAR(4000) NOT NULL,
    PRIMARY KEY (PropertyID, CustomFieldID)
);
