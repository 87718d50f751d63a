/*
 * Drives the plugin both ways on the seeded site: Out asks ParseUrl42x to turn a DNN page address
 * into a friendly one, which stores a rule, and In asks ParseRewriteUrlEx42x to turn a friendly
 * address back into its stored target. Both check that the returned flag agrees with whether an
 * address came back, so an empty string means refused. Paths come from the seeded tabs Homes, For
 * Sale and Rentals, and file names from a property's value of custom field 71.
 */
using Xunit;

using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;
using ZalneLix.PropertyAgent.SEOUP.Plugin.Utils;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Tests
{
    public class SEOPluginTests
    {
        private const string PropertyView = "http://seoup.test/Default.aspx?TabId=701&agentType=View&PropertyID=";

        private static string Out(string url, bool encodeNationalChars = true)
        {
            string parsedUrl;
            // The results show ".aspx" ending each friendly name and "-" replacing spaces;
            // encodeNationalChars false keeps letters such as è.
            bool parsed = new SEOPlugin().ParseUrl42x(url, out parsedUrl, ".aspx", "-", encodeNationalChars);
            Assert.Equal(parsed, parsedUrl != "");
            return parsedUrl;
        }

        private static string In(string urlToParse)
        {
            string parsedUrl;
            int httpStatus;
            bool parsed = new SEOPlugin().ParseRewriteUrlEx42x(urlToParse, "", out parsedUrl, ".aspx", "-", true, out httpStatus);
            Assert.Equal(parsed, parsedUrl != "");
            return parsedUrl;
        }

        [Fact]
        public void ParseUrl42xRefusesRootEmptyAndLoginUrls()
        {
            // The site root, an empty string, the login page, an edit control path and an address
            // carrying returnurl all give no friendly name.
            foreach (string url in new[] { "/", "", "http://seoup.test/Login.aspx", "http://seoup.test/TabId/701/ctl/Edit/Default.aspx", "http://seoup.test/Default.aspx?TabId=701&returnurl=%2f" })
            {
                Assert.Equal("", Out(url));
            }
        }

        [Fact]
        public void PropertyViewIsNamedByItsDefaultCustomFieldAndStoredOnce()
        {
            Site.Host.Run(() =>
            {
                // Module 7001 on tab 701 names field 71 as its default custom field, so property
                // 701 is named by its value Lake View, lower-cased with spaces turned into
                // hyphens.
                Assert.Equal("seoup.test/homes/for-sale/lake-view.aspx", Out(PropertyView + "701"));
                Assert.Equal("seoup.test/homes/for-sale/lake-view.aspx", Out(PropertyView + "701"));
                ZalneLix_PropertyAgent_FreeUrlRulesController rules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                // Asking twice for the same page stores one rule, without host, pointing at the
                // page's query-string form.
                ZalneLix_PropertyAgent_FreeUrlRulesInfo rule = Assert.IsType<ZalneLix_PropertyAgent_FreeUrlRulesInfo>(Assert.Single(rules.GetAll()));
                Assert.Equal("/homes/for-sale/lake-view.aspx", rule.Url);
                Assert.Equal("/Default.aspx?TabId=701&agentType=View&PropertyID=701", rule.UrlRewrite);
                Assert.Equal(701, rule.TabId);

                // Property 702 has the same Lake View value, so its name gets -1 to stay distinct
                // from the stored one.
                Assert.Equal("seoup.test/homes/for-sale/lake-view-1.aspx", Out(PropertyView + "702"));
                Site.Sql("REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyValue VALUES (706, 71, 'Loft aspx'), (707, 71, 'Loft aspx')");
                // 706 is asked first so it takes loft-aspx and 707 is numbered; the word aspx
                // inside the name is kept.
                Out(PropertyView + "706");
                Assert.Equal("seoup.test/homes/for-sale/loft-aspx-1.aspx", Out(PropertyView + "707"));

                Site.Sql("REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyValue VALUES (704, 71, REPEAT('a', 101))");
                // A value of 101 characters gives a name cut to 100.
                Assert.Equal("seoup.test/homes/for-sale/" + new string('a', 100) + ".aspx", Out(PropertyView + "704"));
            });
        }

        [Fact]
        public void PropertyTypeListInPathFormIsNamedByTheType()
        {
            Site.Host.Run(() =>
            {
                // The path form of a DNN address with agentType ViewType is recognised too; the
                // list is named after property type 71, and the rule stores the query-string form.
                Assert.Equal("seoup.test/homes/for-sale/town-houses.aspx", Out("http://seoup.test/TabId/701/agentType/ViewType/PropertyTypeID/71/Default.aspx"));
                Assert.Equal("/Default.aspx?TabId=701&agentType=ViewType&PropertyTypeID=71", new ZalneLix_PropertyAgent_FreeUrlRulesController().GetItemByUrl("/homes/for-sale/town-houses.aspx").UrlRewrite);
            });
        }

        [Fact]
        public void PropertyAgentSettingsOfTheTabRenameTheParameters()
        {
            Site.Host.Run(() =>
            {
                // Module 7002 on tab 702 renames agentType to mode and PropertyID to pid, so this
                // address counts as a property view and gets the Rentals path; the stored target
                // keeps the renamed parameters.
                Assert.Equal("seoup.test/homes/rentals/lake-view.aspx", Out("http://seoup.test/Default.aspx?TabId=702&mode=View&pid=701"));
                Assert.Equal("/Default.aspx?TabId=702&mode=View&pid=701", new ZalneLix_PropertyAgent_FreeUrlRulesController().GetItemByUrl("/homes/rentals/lake-view.aspx").UrlRewrite);
            });
        }

        [Fact]
        public void LowerCaseSettingFalseKeepsTheCaseAndNationalCharactersAreReplacedWhenAsked()
        {
            Site.Host.Run(() =>
            {
                Site.Sql("INSERT INTO dbo.ModuleSettings VALUES (7001, 'ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER', 'False')");
                // With the case setting False for module 7001 the capitals stay, and with the
                // default encoding the ü of Zürich is written as ue.
                Assert.Equal("seoup.test/Homes/For-Sale/Zuerich-Loft.aspx", Out(PropertyView + "703"));
                Site.Sql("REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyValue VALUES (706, 71, 'Genève Loft')");
                Assert.Equal("seoup.test/Homes/For-Sale/Genève-Loft.aspx", Out(PropertyView + "706", false));
            });
        }

        [Fact]
        public void WithoutDefaultCustomFieldThePropertyIdIsTheName()
        {
            Site.Host.Run(() =>
            {
                Site.Sql("DELETE FROM dbo.ModuleSettings WHERE ModuleID = 7001");
                // With no settings left for module 7001 there is no default custom field, and the
                // property id names the page.
                Assert.Equal("seoup.test/homes/for-sale/701.aspx", Out(PropertyView + "701"));
            });
        }

        [Fact]
        public void UrlsOfUnknownAliasOrWithoutTabIdAreRefused()
        {
            Site.Host.Run(() =>
            {
                // A host that is no portal alias, or an address without TabId, is refused and
                // stores no rule.
                Assert.Equal("", Out("http://unknown.test/Default.aspx?TabId=701&agentType=View&PropertyID=701"));
                Assert.Equal("", Out("http://seoup.test/Default.aspx?agentType=View&PropertyID=701"));
                Assert.Equal(0, new ZalneLix_PropertyAgent_FreeUrlRulesController().CountAll());
            });
        }

        [Fact]
        public void FriendlyUrlResolvesToItsRuleAndOthersDoNot()
        {
            Site.Host.Run(() =>
            {
                Out(PropertyView + "701");
                // The rule stored by Out maps the friendly path back to its target behind "~/"; an
                // unknown name or a non-page resource resolves to nothing.
                Assert.Equal("~//Default.aspx?TabId=701&agentType=View&PropertyID=701", In("seoup.test/homes/for-sale/lake-view.aspx"));
                Assert.Equal("", In("seoup.test/homes/for-sale/unknown.aspx"));
                Assert.Equal("", In("seoup.test/WebResource.axd"));

                Site.Sql("REPLACE INTO dbo.PortalAlias VALUES (72, 7, 'www.jsimmo.test')");
                // Rules are stored without host, so a second alias of portal 7 reaches the same
                // rule.
                Assert.Equal("~//Default.aspx?TabId=701&agentType=View&PropertyID=701", In("www.jsimmo.test/homes/for-sale/lake-view.aspx"));
                Site.Sql("REPLACE INTO dbo.Ventrian_PropertyAgent_PropertyValue VALUES (705, 71, 'Seoup Test Lodge')");
                Out(PropertyView + "705");
                // A name that repeats a word of the seoup.test host still resolves to its own
                // rule.
                Assert.Equal("~//Default.aspx?TabId=701&agentType=View&PropertyID=705", In("seoup.test/homes/for-sale/seoup-test-lodge.aspx"));
                Assert.Equal("", In("127.0.0.1/a(b.png"));
                Site.Sql("REPLACE INTO dbo.PortalAlias VALUES (73, 7, 'agency.test/homes')");
                // When the alias itself holds a path, that part is taken off first, leaving
                // /homes/for-sale/lake-view.aspx.
                Assert.Equal("~//Default.aspx?TabId=701&agentType=View&PropertyID=701", In("agency.test/homes/homes/for-sale/lake-view.aspx"));
            });
        }

        [Fact]
        public void PluginIsEnabledAndTabPathIsFlattened()
        {
            string exceptionMsg = "";
            Assert.True(new SEOPlugin().Enable42x(".aspx", "-", true, ref exceptionMsg));
            Site.Host.Run(() =>
            {
                CategoryLinks link = PluginUtils.GetCBTabPath(".aspx", "-", true, 701, "");
                // Tab 701's path joins its ancestors' names from Homes down, keeps their capitals
                // and replaces spaces with the separator; UrlRewrite is the plain TabId address.
                Assert.Equal("/Homes-For-Sale.aspx", link.Url);
                Assert.Equal("/Default.aspx?TabId=701", link.UrlRewrite);
                Assert.Equal("/Homes+For+Sale.aspx", PluginUtils.GetCBTabPath(".aspx", "+", true, 701, "").Url);
            });
        }
    }
}
