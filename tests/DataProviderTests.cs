/*
 * Tests the module's stored-rule controller and its data provider against the example site's
 * database. Each test runs through Site.Host.Run, which reseeds the fixed rows and empties the
 * rules table first, so every test starts with no rules. Rules are built with Rule, which
 * SettingsScreenTests also uses, and are read back through the controller's lookups or the
 * provider's own methods.
 */
using System.Data;

using Xunit;

using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Tests
{
    public class DataProviderTests
    {
        /// <summary>
        /// Every rule made here points at tab 701, the seeded For Sale tab; internal so the
        /// settings screen tests can store a rule too.
        /// </summary>
        internal static ZalneLix_PropertyAgent_FreeUrlRulesInfo Rule(string url, string urlRewrite)
        {
            ZalneLix_PropertyAgent_FreeUrlRulesInfo rule = new ZalneLix_PropertyAgent_FreeUrlRulesInfo();
            rule.Url = url;
            rule.UrlRewrite = urlRewrite;
            rule.TabId = 701;
            return rule;
        }

        [Fact]
        public void UrlRulesApiStoresFindsUpdatesAndDeletesARule()
        {
            Site.Host.Run(() =>
            {
                ZalneLix_PropertyAgent_FreeUrlRulesController rules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                int id = rules.Add(Rule("/a.aspx", "/Default.aspx?TabId=701"));
                ZalneLix_PropertyAgent_FreeUrlRulesInfo rule = rules.GetItem(id);
                Assert.Equal("/Default.aspx?TabId=701", rule.UrlRewrite);
                Assert.Equal(701, rule.TabId);
                // The same row comes back whether it is looked up by its friendly Url or by its
                // UrlRewrite target.
                Assert.Equal(id, rules.GetItemByUrl("/a.aspx").CatRuleId);
                Assert.Equal(id, rules.GetItemByUrlRewrite("/Default.aspx?TabId=701").CatRuleId);

                rule.Url = "/b.aspx";
                rules.Update(rule);
                // GetAll yields untyped items, so the type is checked; Single shows that Update
                // changed the stored row instead of adding another.
                Assert.Equal("/b.aspx", Assert.IsType<ZalneLix_PropertyAgent_FreeUrlRulesInfo>(Assert.Single(rules.GetAll())).Url);
                Assert.Equal(1, rules.CountAll());

                rules.Delete(id);
                // An id that is no longer stored gives null rather than an exception.
                Assert.Null(rules.GetItem(id));
                Assert.Equal(0, rules.CountAll());
            });
        }

        [Fact]
        public void AddRefusesASecondRuleForTheSameRewriteAndDeleteAllRestartsTheIds()
        {
            Site.Host.Run(() =>
            {
                ZalneLix_PropertyAgent_FreeUrlRulesController rules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                rules.Add(Rule("/a.aspx", "/Default.aspx?TabId=701"));
                int id = rules.Add(Rule("/b.aspx", "/Default.aspx?TabId=702"));
                // A third rule aiming at TabId=702 again is refused with -1, and the rule already
                // stored for that target keeps its Url /b.aspx.
                Assert.Equal(-1, rules.Add(Rule("/c.aspx", "/Default.aspx?TabId=702")));
                Assert.Equal("/b.aspx", rules.GetItem(id).Url);

                rules.DeleteAll();
                Assert.Equal(0, rules.CountAll());
                // After DeleteAll the next Add gets id 1 again, so DeleteAll restarts the
                // numbering rather than only removing rows.
                Assert.Equal(1, rules.Add(Rule("/a.aspx", "/Default.aspx?TabId=701")));
            });
        }

        [Fact]
        public void UrlExistsOnlyForTheSameUrlUnderAnotherRewrite()
        {
            Site.Host.Run(() =>
            {
                new ZalneLix_PropertyAgent_FreeUrlRulesController().Add(Rule("/a.aspx", "/Default.aspx?TabId=701"));
                DataProvider provider = DataProvider.Instance();
                // True only when the Url is already stored for a different target: the same Url
                // with the same target is no clash, and an unknown Url is none.
                Assert.True(provider.ZalneLix_PropertyAgent_FreeUrlRules_UrlExists("/a.aspx", "/Default.aspx?TabId=702"));
                Assert.False(provider.ZalneLix_PropertyAgent_FreeUrlRules_UrlExists("/a.aspx", "/Default.aspx?TabId=701"));
                Assert.False(provider.ZalneLix_PropertyAgent_FreeUrlRules_UrlExists("/b.aspx", "/Default.aspx?TabId=702"));
            });
        }

        [Fact]
        public void SettingsAndPropertyValuesFallBackWhenAbsent()
        {
            Site.Host.Run(() =>
            {
                DataProvider provider = DataProvider.Instance();
                // With 7 the seeded DefaultCustomField value 71 comes back; with 8, which matches
                // no seeded row, the passed default -1 does.
                Assert.Equal("71", provider.ZalneLix_PropertyAgent_GetModuleSetting("ZALNELIX_PropertyAgent_DefaultCustomField", "-1", 7));
                Assert.Equal("-1", provider.ZalneLix_PropertyAgent_GetModuleSetting("ZALNELIX_PropertyAgent_DefaultCustomField", "-1", 8));
                Assert.Equal("True", provider.ZalneLix_PropertyAgent_GetModuleSetting("ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER", "True", 7));
                Assert.Equal("Lake View", provider.ZalneLix_PropertyAgent_GetPropertyValue(701, 71));
                // Field 72 has no seeded value for property 701, and the result is an empty
                // string, not null.
                Assert.Equal("", provider.ZalneLix_PropertyAgent_GetPropertyValue(701, 72));
            });
        }

        [Fact]
        public void RestOfTheProviderAnswersFromItsProcedures()
        {
            Site.Host.Run(() =>
            {
                DataProvider provider = DataProvider.Instance();
                Assert.Equal("Town Houses", provider.ZalneLix_PropertyAgent_GetCategoryNameEx(71));
                Assert.Equal("Town Houses", provider.ZalneLix_PropertyAgent_GetPropertyTypeName(71));
                // Tab 702 belongs to portal 7, whose seeded alias is seoup.test.
                using (IDataReader alias = provider.ZalneLix_PropertyAgent_GetDomainAliasByTabID(702))
                {
                    Assert.True(alias.Read());
                    Assert.Equal("seoup.test", alias["DomainAlias"]);
                }
                // Seed does not touch HostSettings, so the value is written here and stays at 2
                // for tests that run later.
                Site.Sql("REPLACE INTO dbo.HostSettings VALUES ('UrlStructureType', '2')");
                Assert.Equal(2, provider.ZalneLix_PropertyAgent_GetUrlStructureType());

                new ZalneLix_PropertyAgent_FreeUrlRulesController().Add(Rule("/a.aspx", "/Default.aspx?TabId=701"));
                // Deleting by rewrite target removes the rule just added, leaving none.
                provider.ZalneLix_PropertyAgent_FreeUrlRulesDelete_ByUrlRewrite("/Default.aspx?TabId=701");
                Assert.Equal(0, provider.ZalneLix_PropertyAgent_FreeUrlRulesCountAll());
            });
        }
    }
}
