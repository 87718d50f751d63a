// Stand-in for DotNetNuke: the module control base class, localization from .resx files and the exception log.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Xml.Linq;

using DotNetNuke.Entities.Modules;

namespace DotNetNuke.UI.Modules
{
    public class PortalModuleBase : System.Web.UI.UserControl
    {
        /// <summary>
        /// Set by the page that hosts the module, as DNN's skin does from the module's configuration
        /// </summary>
        public int ModuleId { get; set; }

        public Hashtable Settings
        {
            get { return new ModuleController().GetModuleSettings(ModuleId); }
        }

        public string LocalResourceFile
        {
            get { return TemplateSourceDirectory + "/App_LocalResources/" + Path.GetFileName(AppRelativeVirtualPath); }
        }
    }
}

namespace DotNetNuke.Services.Localization
{
    public class Localization
    {
        public static string GetString(string name, string ResourceFileRoot)
        {
            string key = name.Contains(".") ? name : name + ".Text";
            XDocument resources = XDocument.Load(HttpContext.Current.Server.MapPath(ResourceFileRoot + ".resx"));
            foreach (XElement data in resources.Root.Elements("data"))
            {
                if ((string)data.Attribute("name") == key)
                {
                    return (string)data.Element("value");
                }
            }
            return null;
        }
    }
}

namespace DotNetNuke.Services.Log.EventLog
{
    public class ExceptionLogController
    {
        public void AddLog(Exception objException)
        {
            Trace.TraceError(objException.ToString());
        }
    }
}
