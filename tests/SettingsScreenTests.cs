/*
 * Loads the module's settings screen as a real page request for tab 701 with mid=7001, checks that
 * it shows the seeded settings, then posts the form back to save the settings and to delete the
 * stored rules.
 */
using System;
using System.Text.RegularExpressions;

using Xunit;

using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Tests
{
    public class SettingsScreenTests
    {
        private const string Query = "TabId=701&agentType=View&PropertyID=701&mid=7001";

        /// <summary>
        /// Copies the hidden __VIEWSTATE and __EVENTVALIDATION values of the page just served into
        /// the form, as a browser would, since ASP.NET checks a postback against them.
        /// </summary>
        private static string PostBack(string page, string fields)
        {
            foreach (string field in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
            {
                string value = Regex.Match(page, "id=\"" + field + "\" value=\"([^\"]*)\"").Groups[1].Value;
                fields += "&" + field + "=" + Uri.EscapeDataString(value);
            }
            return Site.Request(Query, fields);
        }

        private static object Setting(string name)
        {
            // Returns null when the module has no such setting; the name is put straight into the
            // SQL.
            return Site.Sql("SELECT SettingValue FROM dbo.ModuleSettings WHERE ModuleID = 7001 AND SettingName = '" + name + "'");
        }

        [Fact]
        public void ScreenShowsTheSavedSettingsSavesThemAndDeletesTheRules()
        {
            Site.Host.Run(() =>
            {
                ZalneLix_PropertyAgent_FreeUrlRulesController rules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                rules.Add(DataProviderTests.Rule("/homes/for-sale/lake-view.aspx", "/Default.aspx?" + Query));

                string page = Site.Request(Query, null);
                Assert.Contains("<option value=\"-1\">&lt;Not selected&gt;</option>", page);
                Assert.Contains("<option selected=\"selected\" value=\"71\">Headline</option>", page);
                // No case setting is seeded, so the box is shown checked.
                Assert.Contains("name=\"ctl00$_chbCapitalsURLToSmallLetters\" checked=\"checked\"", page);
                Assert.Contains("Convert capital letters in URLs to small letters", page);
                Assert.Contains(">Update</a>", page);

                // The form names the Update link as the event target and leaves the checkbox out,
                // as a browser does when it is unchecked, so False is saved.
                page = PostBack(page, "__EVENTTARGET=ctl00%24_lnkUpdate&ctl00%24_ddlDefaultCustomField=-1");
                Assert.Equal("False", Setting("ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER"));
                Assert.Equal("-1", Setting("ZALNELIX_PropertyAgent_DefaultCustomField"));
                Assert.Contains("<option selected=\"selected\" value=\"-1\">", page);

                Assert.Equal(1, rules.CountAll());
                // Posting the button's name and caption counts as its click, which removes the
                // stored rule.
                PostBack(page, "ctl00%24_btnDeleteRules=Delete+rules&ctl00%24_ddlDefaultCustomField=-1");
                Assert.Equal(0, rules.CountAll());
            });
        }
    }
}
