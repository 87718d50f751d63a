/*
 * Hosts the example site as an ASP.NET application in its own application domain and gives tests a
 * way into it. Host copies the test assemblies and the module's .ascx and .resx files into the
 * site and creates the application once; since Site is a MarshalByRefObject, calls to Run cross
 * into that domain. Run reseeds the database and empties the cache before each test, while Sql and
 * Request run in whichever domain calls them, normally inside Run. Tests run one at a time because
 * they share one database and one site.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Tests
{
    /// <summary>
    /// The example site as an ASP.NET application in this process (its web.config, its bin/), with the module
    /// installed as example/start.sh installs it. Tests run inside it on the rows that Seed writes.
    /// </summary>
    public sealed class Site : MarshalByRefObject
    {
        /// <summary>
        /// Rows with fixed ids are written with REPLACE so reruns overwrite them; module settings
        /// are deleted and inserted again so any a test added are gone, and TRUNCATE empties the
        /// rules and restarts their ids.
        /// </summary>
        private const string Seed = @"
            REPLACE INTO dbo.PortalAlias (PortalAliasID, PortalID, HTTPAlias) VALUES (71, 7, 'seoup.test');
            REPLACE INTO dbo.Tabs (TabID, PortalID, TabName, ParentId) VALUES (700, 7, 'Homes', NULL), (701, 7, 'For Sale', 700), (702, 7, 'Rentals', 700);
            REPLACE INTO dbo.Modules (ModuleID, PortalID) VALUES (7001, 7), (7002, 7);
            REPLACE INTO dbo.TabModules (TabID, ModuleID) VALUES (701, 7001), (702, 7002);
            DELETE FROM dbo.ModuleSettings WHERE ModuleID IN (7001, 7002);
            INSERT INTO dbo.ModuleSettings (ModuleID, SettingName, SettingValue) VALUES (7001, 'ZALNELIX_PropertyAgent_DefaultCustomField', '71'),
                (7002, 'SEOAgentType', 'mode'), (7002, 'SEOPropertyID', 'pid'), (7002, 'SEOPropertyTypeID', 'ptid');
            REPLACE INTO dbo.Ventrian_PropertyAgent_CustomField (CustomFieldID, Name) VALUES (71, 'Headline');
            REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyType (PropertyTypeID, Name) VALUES (71, 'Town Houses');
            REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyValue (PropertyID, CustomFieldID, CustomValue) VALUES
                (701, 71, 'Lake View'), (702, 71, 'Lake View'), (703, 71, 'Zürich Loft');
            TRUNCATE TABLE dbo.ZalneLix_PropertyAgent_FreeUrlRules;";

        /// <summary>
        /// Made on first use and kept for the rest of the test run.
        /// </summary>
        private static Site _host;

        public static Site Host
        {
            get
            {
                if (_host == null)
                {
                    string root = AppDomain.CurrentDomain.BaseDirectory;
                    // Walks up from the test binaries until a parent folder holds
                    // example/web.config.
                    while (!File.Exists(Path.Combine(root, "example", "web.config")))
                    {
                        root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                    }
                    string site = Path.Combine(root, "example");
                    // The hosted domain loads assemblies from the site's bin folder, so Site, the
                    // module and their dependencies must be there.
                    Copy(AppDomain.CurrentDomain.BaseDirectory, "*.dll", Path.Combine(site, "bin"));
                    string module = Path.Combine(site, "DesktopModules", "ZalneLix.PropertyAgent.SEOUP.Plugin");
                    Copy(Path.Combine(root, "src"), "*.ascx", module);
                    Copy(Path.Combine(root, "src", "App_LocalResources"), "*.resx", Path.Combine(module, "App_LocalResources"));
                    // Returns a proxy to a Site created inside the new application domain, rooted
                    // at the example folder as virtual path /.
                    _host = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", site);
                }
                return _host;
            }
        }

        private static void Copy(string from, string pattern, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, pattern))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
        }

        /// <summary>
        /// Runs a test inside the application, in a request's context, on the seeded rows and an empty cache
        /// </summary>
        public void Run(Action test)
        {
            Sql(Seed);
            // Keys are gathered first and removed afterwards, not while the cache is being
            // enumerated; clearing it keeps values cached by an earlier test from reaching the
            // next.
            List<string> keys = new List<string>();
            foreach (DictionaryEntry entry in HttpRuntime.Cache)
            {
                keys.Add((string)entry.Key);
            }
            keys.ForEach(key => HttpRuntime.Cache.Remove(key));
            // A request context for Default.aspx whose output is discarded, so code that reads
            // HttpContext.Current, such as the localization lookup, works outside a real request.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", "", TextWriter.Null));
            try
            {
                test();
            }
            catch (Exception ex)
            {
                // only a plain exception is sure to cross back to the test's application domain
                throw new Exception(ex.ToString());
            }
        }

        public static object Sql(string sql)
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.AppSettings["SiteSqlServer"]))
            {
                connection.Open();
                // ExecuteScalar gives the first column of the first row, or null when the
                // statements return no rows, as the seed and the updates do.
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Serves one request for Default.aspx, as the web server hands it on; a form makes it a POST
        /// </summary>
        public static string Request(string query, string form)
        {
            StringWriter output = new StringWriter();
            PageRequest request = new PageRequest(query, form, output);
            HttpRuntime.ProcessRequest(request);
            // The runtime may finish the request on another thread, so the output is read only
            // after EndOfRequest has signalled.
            request.Done.WaitOne();
            return output.ToString();
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoting proxy held in _host alive for the whole run instead
            // of expiring after some idle minutes.
            return null;
        }

        private sealed class PageRequest : SimpleWorkerRequest
        {
            private readonly byte[] _body;

            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public PageRequest(string query, string form, TextWriter output) : base("Default.aspx", query, output)
            {
                _body = form == null ? null : Encoding.UTF8.GetBytes(form);
            }

            public override string GetHttpVerbName()
            {
                return _body == null ? "GET" : "POST";
            }

            public override string GetKnownRequestHeader(int index)
            {
                // These headers let ASP.NET parse the body into the posted form fields.
                if (_body != null && index == HeaderContentType)
                {
                    return "application/x-www-form-urlencoded";
                }
                if (_body != null && index == HeaderContentLength)
                {
                    return _body.Length.ToString();
                }
                return base.GetKnownRequestHeader(index);
            }

            public override byte[] GetPreloadedEntityBody()
            {
                return _body;
            }

            public override bool IsEntireEntityBodyIsPreloaded()
            {
                // The whole body is handed over at once, so the runtime does not try to read more
                // of it.
                return true;
            }

            public override void EndOfRequest()
            {
                base.EndOfRequest();
                Done.Set();
            }
        }
    }
}
