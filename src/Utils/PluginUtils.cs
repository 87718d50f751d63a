/*
 * Builds readable URLs for property listings and tab pages in a DotNetNuke portal and saves each
 * one as a free URL rule. ParseFreeUrlEx is the main path: it finds the portal alias and tab id in
 * an incoming URL, reads a property or property type id from the query string or path segments,
 * asks GetPropertyValue or GetPropertyTypeName for a readable Url and its Default.aspx rewrite
 * target, makes the Url unique and stores it. The builders share one cleanup chain: the
 * parent-first tab path, replaceNotAllowedChars, ReplaceIllegalCharacters and
 * ReplaceNationalCharacters. Names, aliases and settings come from CacheUtils and Consts, rows
 * from DataProvider.
 */
using System;
using System.Text;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Users;
using System.Text.RegularExpressions;
using DotNetNuke.Common;
using System.Security.Principal;
using System.Globalization;
using System.Data.OleDb;
using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;
namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Utils
{
    /// <summary>
    /// Has no fields, so all state lives in the portal, cache and database layers its methods call.
    /// </summary>
    public static class PluginUtils
    {
        /// <summary>
        /// Cleans a URL part by optional character filtering, collapsing runs of replaceWith and
        /// stripping one replaceWith from each end. Example with "-": "-Hello--World-" collapses to
        /// "-Hello-World-", loses its leading dash, then its trailing dash, giving "Hello-World".
        /// </summary>
        public static string ReplaceIllegalCharacters(bool replaceNonAlpha, string tabName, string replaceWith)
        {
            // When requested, drops every character outside the pattern's letters, digits and
            // listed punctuation before any other step.
            if (replaceNonAlpha)
                tabName = Regex.Replace(tabName, "[^A-Za-z0-9-+_]", "");

            // replaceWith is placed inside a character class, so each of its characters counts on
            // its own and any run of them becomes one copy of replaceWith; with an empty
            // replaceWith this step is skipped.
            if (replaceWith != string.Empty)
            {
                tabName = Regex.Replace(tabName, "[" + replaceWith + "]+", replaceWith);
            }

            // Only one leading copy is removed, which the collapse above makes enough for a
            // single-character replaceWith. With an empty replaceWith the pattern is just "^" and
            // nothing changes.
            tabName = Regex.Replace(tabName, "^" + Regex.Escape(replaceWith), "");

            // The trailing pattern below is built without Regex.Escape, so a plus sign must be
            // escaped here to match itself instead of acting as a quantifier.
            if (replaceWith == "+")
                replaceWith = @"\+";

            // Strips one trailing copy; with an empty replaceWith the pattern is "$" and the text
            // stays unchanged.
            tabName = Regex.Replace(tabName, replaceWith + "$", "");
            return tabName;
        }

        /// <summary>
        /// Turns one tab name into a path segment and appends it after a "//" separator. Example
        /// with a space as replaceCharacter and "-" as replaceWith: "Rent &amp; Sale" becomes
        /// "Rent-&amp;-Sale", the ampersand becomes "-" giving "Rent---Sale", and the cleanup
        /// reduces that to "Rent-Sale", so an empty path yields "//Rent-Sale".
        /// </summary>
        static string appendToTabPath(string path, TabInfo tab, string replaceCharacter, string replaceWith)
        {
            // Order matters: "[L]" and the Log Viewer rename run first, then replaceCharacter is
            // swapped, then quote-like marks are deleted and URL-reserved characters become
            // replaceWith.
            string tabName = Regex.Replace(Regex.Replace(tab.TabName.Replace("[L]", "").Replace("Log Viewer", "Event Viewer").Replace(replaceCharacter, replaceWith), @"([\!\:\;\'\`\%\""])", ""), @"([\&\$\+\,\/\=\?\@\~\#\<\>\\\.])", replaceWith);

            tabName = ReplaceIllegalCharacters(false, tabName, replaceWith);

            // Doubled replaceWith is reduced both in the new segment and anywhere in the
            // accumulated path.
            if (replaceWith != string.Empty)
            {
                path = path + "//" + tabName.Replace(replaceWith + replaceWith, replaceWith);
                path = path.Replace(replaceWith + replaceWith, replaceWith);
            }
            else
                path = path + "//" + tabName;
            return path;
        }
        /// <summary>
        /// Builds the full tab path by recursing to the root through ParentId first, so ancestors
        /// come before the tab: a child "Villas" under "Listings" gives "//Listings//Villas".
        /// Callers turn "//" into "/" and trim the leading slash. Each level loads its parent
        /// through TabController, so a tab at depth three costs two lookups.
        /// </summary>
        public static string ReturnTabPathUsingReplaceChar(TabInfo tab, string replaceWith)
        {

            string path = "";

            // A ParentId of -1 marks a top-level tab and ends the recursion.
            if (tab.ParentId > -1)
            {
                var tc = new TabController();

                TabInfo parentTab = tc.GetTab(tab.ParentId, tab.PortalID, true);
                path = ReturnTabPathUsingReplaceChar(parentTab, replaceWith);
            }

            path = appendToTabPath(path, tab, " ", replaceWith);

            return path;
        }
        /// <summary>
        /// Pass-through so methods in this class resolve a tab's portal alias through the cache
        /// layer.
        /// </summary>
        public static string ReturnPortalAliasByTabId(int tabId)
        {
            return CacheUtils.ReturnPortalAliasByTabId(tabId);
        }
        /// <summary>
        /// Runs before decomposition in ReplaceNationalCharacters: FormD would split "ü" into "u"
        /// plus a mark and the "e" spelling would be lost, so these letters are written out first.
        /// Example: "Größe" becomes "Groesse".
        /// </summary>
        private static string umlautReplace(string input)
        {
            input = Regex.Replace(input, "Ä", "Ae", RegexOptions.None);
            input = Regex.Replace(input, "Ö", "Oe", RegexOptions.None);
            input = Regex.Replace(input, "Ü", "Ue", RegexOptions.None);
            input = Regex.Replace(input, "ä", "ae", RegexOptions.None);
            input = Regex.Replace(input, "ö", "oe", RegexOptions.None);
            input = Regex.Replace(input, "ü", "ue", RegexOptions.None);
            input = Regex.Replace(input, "ß", "ss", RegexOptions.None);
            return input;
        }
        /// <summary>
        /// Produces a plain-letter form of a path: umlauts are spelled out, the string is
        /// decomposed with FormD and every non-spacing mark is dropped, so "Müller Café" becomes
        /// "Mueller Cafe". Characters that do not decompose are kept as they are.
        /// </summary>
        public static string ReplaceNationalCharacters(string tabPath)
        {
            tabPath = umlautReplace(tabPath);


            tabPath = tabPath.Normalize(System.Text.NormalizationForm.FormD);


            var chars = tabPath.ToCharArray();
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                // Only the NonSpacingMark category is removed; the base letters left by
                // decomposition stay in their order.
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Converts an internal property URL into a readable, unique free URL, stores the rule and
        /// returns true with parsedUrl set. Returns false when no portal alias or tab id is found,
        /// when no parameter names are known for the tab, when the URL holds no view request, or
        /// when the built link has an empty Url or UrlRewrite. Errors while saving the rule are
        /// rethrown as ApplicationException carrying only the original message.
        /// </summary>
        public static bool ParseFreeUrlEx(string urlToParse, out string parsedUrl, string pageExtension, string replaceChar, bool encodeNationalChars)
        {
            //local variables
            bool fRetVal = false;
            parsedUrl = "";
            string constParamPropID = "";
            string constParamPropTypeID = "";

            string urlParams = null;
            string propTypeIDParamValue = null;
            string propIDParamValue = null;
            string tabIDParamValue = null;

            string portalAlias = "";

            PortalAliasInfo paInfo = null;
            string urlAlias = urlToParse.Replace("http://", "");

            //get alias from urlParse
            string[] urlParse = urlAlias.Split('/');
            if (urlParse.Length > 0)
            {
                // Grows the candidate alias one segment at a time and stops at the first one DNN
                // knows, so "example.com/sub/TabId/5" tries "example.com", then "example.com/sub",
                // and so on; the shortest registered prefix wins.
                foreach (string domainPart in urlParse)
                {
                    if (portalAlias == "")
                        portalAlias = domainPart;
                    else
                        portalAlias = portalAlias + "/" + domainPart;
                    paInfo = PortalSettings.GetPortalAliasInfo(portalAlias);
                    if (paInfo != null)
                    {
                        break;
                    }
                }
                if (paInfo == null)
                    portalAlias = "";
            }
            if (paInfo == null)
            {
                return false;
            }

            //get tabId from url
            int tabId = getTabIdFromUrl(urlToParse, portalAlias);
            // getTabIdFromUrl reads the tab id from either URL form; -1 means none was found, and
            // the later steps need the tab for its settings.
            if (tabId == -1)
                { return false; }
            // Starts from the default parameter names in Consts, so a URL using them is handled
            // with the defaults even on tabs that set other names.
            constParamPropID = Consts._c_SEOPropertyID_DefValue;
            constParamPropTypeID = Consts._c_SEOPropertyTypeID_DefValue;

            //Default values not found?
            bool pDefValuesFound = System.Text.RegularExpressions.Regex.IsMatch(urlToParse, constParamPropTypeID, System.Text.RegularExpressions.RegexOptions.IgnoreCase) & System.Text.RegularExpressions.Regex.IsMatch(urlToParse, "ViewType", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                                || System.Text.RegularExpressions.Regex.IsMatch(urlToParse, constParamPropID, System.Text.RegularExpressions.RegexOptions.IgnoreCase) & System.Text.RegularExpressions.Regex.IsMatch(urlToParse, "View", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // pDefValuesFound is true when the URL holds the default property type name together
            // with "ViewType", or the default property id name together with "View"; the names act
            // as case-insensitive regular expression patterns matched anywhere in the URL.
            // Otherwise the names cached for this tab replace the defaults, and both must be
            // non-empty to go on.
            if (!pDefValuesFound)
            {
                constParamPropID = CacheUtils.ReturnSEOPropertyIDByTabId(tabId);
                constParamPropTypeID = CacheUtils.ReturnSEOPropertyTypeIDByTabId(tabId);
            }
            if (string.IsNullOrEmpty(constParamPropID) | string.IsNullOrEmpty(constParamPropTypeID))
            {
                return false;
            }
            // Repeats the view test with the names now in effect; if it fails, the method falls
            // through and returns false.
            if (System.Text.RegularExpressions.Regex.IsMatch(urlToParse, constParamPropTypeID, System.Text.RegularExpressions.RegexOptions.IgnoreCase) & System.Text.RegularExpressions.Regex.IsMatch(urlToParse, "ViewType", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                 || System.Text.RegularExpressions.Regex.IsMatch(urlToParse, constParamPropID, System.Text.RegularExpressions.RegexOptions.IgnoreCase) & System.Text.RegularExpressions.Regex.IsMatch(urlToParse, "View", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                urlParams = urlToParse;

                //if mapped to hompage
                if (urlParams.Contains("?") && !Regex.IsMatch(urlToParse, @"^[^?]*/TabId/(\d+)(.*)$", RegexOptions.IgnoreCase))
                {
                    // Query-string form: the URL has a '?' and no "/TabId/<digits>" segment before
                    // it. Everything after the '?' is split into name=value pairs. Example, if the
                    // property id name in effect is "pid": "?tabid=5&pid=7&lang=en" yields tab 5
                    // and property 7, and tmpUrlParams becomes "?pid=7&lang=en".
                    urlParams = urlParams.Substring(urlParams.IndexOf('?'), (urlParams.Length - urlParams.IndexOf('?')));
                    urlParams = urlParams.Replace("?", "");
                    string[] urlParam = urlParams.Split(new Char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                    int propId = -1;
                    int propTypeId = -1;
                    int tabID = -1;
                    string tmpUrlParams = "";
                    if (urlParam.Length > 0)
                    {
                        for (int p = 0; p < urlParam.Length; p++)
                        {
                            // Every pair not containing "tabid=" is carried into tmpUrlParams, the
                            // first after '?' and later ones after '&', so extra parameters reach
                            // the rewrite target.
                            if (!urlParam[p].ToLower().Contains("tabid="))
                            {
                                if (tmpUrlParams == "")
                                    tmpUrlParams = tmpUrlParams + "?" + urlParam[p];
                                else
                                    tmpUrlParams = tmpUrlParams + "&" + urlParam[p];
                            }
                            // Names are compared in lower case and a later pair with the same name
                            // overwrites an earlier one. TryParse leaves 0 when the text is not a
                            // number; only a parsed -1 clears the string value so it counts as
                            // absent.
                            if (urlParam[p].ToLower().StartsWith("tabid="))
                            {
                                tabIDParamValue = urlParam[p].ToLower().Replace("tabid=", string.Empty);
                                if (!string.IsNullOrEmpty(tabIDParamValue))
                                {
                                    int.TryParse(tabIDParamValue, out tabID);
                                    if (tabID == -1)
                                    {
                                        tabIDParamValue = null;
                                    }
                                }
                            }
                            else if (urlParam[p].ToLower().StartsWith(constParamPropTypeID.ToLower() + "="))
                            {
                                // The value is the lower-cased text after the name and '='; only
                                // its integer form is used later.
                                propTypeIDParamValue = urlParam[p].ToLower().Replace(constParamPropTypeID.ToLower() + "=", string.Empty);

                                if (!string.IsNullOrEmpty(propTypeIDParamValue))
                                {
                                    int.TryParse(propTypeIDParamValue, out propTypeId);
                                    if (propTypeId == -1)
                                    {
                                        propTypeIDParamValue = null;
                                    }
                                }
                            }
                            else if (urlParam[p].ToLower().StartsWith(constParamPropID.ToLower() + "="))
                            {
                                propIDParamValue = urlParam[p].ToLower().Replace(constParamPropID.ToLower() + "=", string.Empty);

                                if (!string.IsNullOrEmpty(propIDParamValue))
                                {
                                    int.TryParse(propIDParamValue, out propId);
                                    if (propId == -1)
                                    {
                                        propIDParamValue = null;
                                    }
                                }
                            }
                        }
                    }
                    // Exactly one of the two ids decides the route: a property id alone builds a
                    // property link, a type id alone builds a category link. With both or neither,
                    // urlLink keeps what a new CategoryLinks holds.
                    var urlLink = new CategoryLinks();

                    #region Fresh Route
                    if (propIDParamValue != null && propTypeIDParamValue == null)
                    {
                        urlLink = GetPropertyValue(pageExtension, replaceChar, encodeNationalChars, propId, tabID, pDefValuesFound);
                    }
                    else if (propIDParamValue == null && propTypeIDParamValue != null)
                    {
                        urlLink = GetPropertyTypeName(pageExtension, replaceChar, encodeNationalChars, propTypeId, tabID, pDefValuesFound);
                    }
                    #endregion

                    // A link with an empty Url or UrlRewrite ends the call with false before
                    // anything is saved.
                    if (urlLink.UrlRewrite == "" || urlLink.Url == "")
                    { return fRetVal; }

                    // Removes from tmpUrlParams the pairs the rewrite target already holds, so
                    // only extra parameters are appended below, with '?' turned into '&'.
                    string ReplaceParams = ReplaceUrlParams(urlLink.UrlRewrite, tmpUrlParams);

                    #region MultiSite 
                    // The alias is replaced by the one the cache returns for the tab named in the
                    // URL, and that alias prefixes parsedUrl.
                    portalAlias = ReturnPortalAliasByTabId(tabID);
                    #endregion

                    urlLink.UrlRewrite = urlLink.UrlRewrite + ReplaceParams.Replace("?", "&");
                    // Finds a free Url by inserting "-1", "-2" and so on before the page
                    // extension, each time starting from the original Url: with ".aspx",
                    // "/Listings/Villa.aspx" is tried, then "/Listings/Villa-1.aspx", then
                    // "/Listings/Villa-2.aspx". Without an extension the suffix goes at the end.
                    // The loop ends only when the data provider reports no rule for the candidate
                    // and this rewrite target.
                    int z = 0;
                    while (true)
                    {

                        string UrlTemp = urlLink.Url;
                        if (z > 0)
                        {
                            if (pageExtension != "")
                                UrlTemp = System.Text.RegularExpressions.Regex.Replace(UrlTemp, Regex.Escape(pageExtension) + "$", "-" + z + pageExtension);
                            else
                                UrlTemp = UrlTemp + "-" + z;
                        }
                        if (!DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRules_UrlExists(UrlTemp, urlLink.UrlRewrite))
                        {
                            urlLink.Url = UrlTemp;
                            break;
                        }
                        z++;
                    }

                    // Lower-casing follows a portal setting that falls back to true, and applies
                    // to both the stored Url and the returned one.
                    parsedUrl = portalAlias + urlLink.Url;
                    if (convertToLowerCase(paInfo.PortalID))
                    {
                        urlLink.Url = urlLink.Url.ToLower();
                        parsedUrl = parsedUrl.ToLower();
                    }
                    try
                    {
                        // The stored rewrite target has the portal alias removed. When Add returns
                        // -1, the rule stored for the same rewrite target is looked up and its Url
                        // is returned instead of the new one.
                        var cFreeUrls = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                        var nFreeUrl = new ZalneLix_PropertyAgent_FreeUrlRulesInfo();
                        nFreeUrl.TabId = tabID;
                        nFreeUrl.Url = urlLink.Url;
                        nFreeUrl.UrlRewrite = portalAlias != "" ? urlLink.UrlRewrite.Replace(portalAlias, "") : urlLink.UrlRewrite;
                        int retVal = cFreeUrls.Add(nFreeUrl);
                        if (retVal == -1)
                        {
                            ZalneLix_PropertyAgent_FreeUrlRulesInfo item = cFreeUrls.GetItemByUrlRewrite(portalAlias != "" ? urlLink.UrlRewrite.Replace(portalAlias, "") : urlLink.UrlRewrite);
                            if (item != null) parsedUrl = portalAlias + item.Url;
                        }

                    }
                    catch (Exception ex) { throw new ApplicationException(ex.Message); }

                    if (parsedUrl != "")
                        fRetVal = true;
                }
                //MultiSites and others
                else
                {
                    // Path form, for DNN-style URLs such as "/TabId/5/...". The scheme and alias
                    // are cut off and the rest split into segments where names and values
                    // alternate.
                    urlParams = portalAlias != "" ? urlParams.Replace("http://" + portalAlias, "") : urlParams.Replace("http://", "");
                    string[] urlParam = urlParams.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                    int propId = -1;
                    int propTypeId = -1;
                    int tabID = -1;
                    string tmpUrlParams = "";

                    // After the first segment containing "tabid", segments past its value are
                    // paired as name/value into tmpUrlParams: for "TabId/5/ctl/Edit/mid/3",
                    // tabIdIndex is 1, "ctl" gives "?ctl=Edit" and moves tmpUrlParamsIndex to 3 so
                    // "Edit" is skipped, then "mid" adds "&mid=3".
                    bool tabIdFound = false;
                    int tabIdIndex = -1;
                    int tmpUrlParamsIndex = -1;
                    if (urlParam.Length > 0)
                    {
                        for (int p = 0; p < urlParam.Length; p++)
                        {
                            if (!tabIdFound)
                            {
                                tabIdFound = urlParam[p].ToLower().Contains("tabid");
                            }
                            if (tabIdFound && tabIdIndex == -1)
                            {
                                tabIdIndex = p + 1;
                            }
                            if (tabIdFound && !urlParam[p].ToLower().Contains("tabid"))
                            {
                                if (p > tabIdIndex && p > tmpUrlParamsIndex)
                                {
                                    // A segment holding '?' brings in everything after the first
                                    // '?' of the whole string, appended as-is after '&'.
                                    if (urlParam[p].ToLower().Contains("?"))
                                    {
                                        string[] reUrlParam = urlParams.Split(new Char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);

                                        tmpUrlParams = tmpUrlParams + "&" + reUrlParam[1];
                                    }
                                    else if (tmpUrlParams == "")
                                    {
                                        // A name in the last position has no value and adds
                                        // nothing, though tmpUrlParamsIndex still moves past it.
                                        if ((p + 1) < urlParam.Length)
                                            tmpUrlParams = tmpUrlParams + "?" + urlParam[p] + "=" + urlParam[(p + 1)];
                                    }
                                    else if ((p + 1) < urlParam.Length)
                                        tmpUrlParams = tmpUrlParams + "&" + urlParam[p] + "=" + urlParam[(p + 1)];
                                    tmpUrlParamsIndex = p + 1;
                                }
                            }
                            // Exact segment names, compared in lower case, mark the tab id,
                            // property type id and property id; each value is the following
                            // segment, and a name in the last position is ignored.
                            if (urlParam[p].ToLower() == "tabid")
                            {
                                if ((p + 1) < urlParam.Length)
                                {
                                    tabIDParamValue = urlParam[(p + 1)];

                                    if (!string.IsNullOrEmpty(tabIDParamValue))
                                    {
                                        int.TryParse(tabIDParamValue, out tabID);
                                        if (tabID == -1)
                                        {
                                            tabIDParamValue = null;
                                        }
                                    }
                                }
                            }
                            else if (urlParam[p].ToLower() == constParamPropTypeID.ToLower())
                            {
                                if ((p + 1) < urlParam.Length)
                                {
                                    propTypeIDParamValue = urlParam[(p + 1)];

                                    if (!string.IsNullOrEmpty(propTypeIDParamValue))
                                    {
                                        int.TryParse(propTypeIDParamValue, out propTypeId);
                                        if (propTypeId == -1)
                                        {
                                            propTypeIDParamValue = null;
                                        }
                                    }
                                }
                            }
                            else if (urlParam[p].ToLower() == constParamPropID.ToLower())
                            {
                                if ((p + 1) < urlParam.Length)
                                {

                                    propIDParamValue = urlParam[(p + 1)];

                                    if (!string.IsNullOrEmpty(propIDParamValue))
                                    {
                                        int.TryParse(propIDParamValue, out propId);
                                        if (propId == -1)
                                        {
                                            propIDParamValue = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Same choice as in the query-string branch, tested in the other order; the
                    // two conditions exclude each other, so the outcome is the same.
                    var urlLink = new CategoryLinks();

                    #region Fresh Route
                    if (propIDParamValue == null && propTypeIDParamValue != null)
                    {
                        urlLink = GetPropertyTypeName(pageExtension, replaceChar, encodeNationalChars, propTypeId, tabID, pDefValuesFound);
                    }
                    else if (propIDParamValue != null && propTypeIDParamValue == null)
                    {
                        urlLink = GetPropertyValue(pageExtension, replaceChar, encodeNationalChars, propId, tabID, pDefValuesFound);
                    }
                    #endregion

                    // The remaining steps match the query-string branch: drop duplicated
                    // parameters, take the tab's alias, find a free Url, lower-case by setting and
                    // store the rule.
                    if (urlLink.UrlRewrite == "" || urlLink.Url == "")
                    { return fRetVal; }

                    string ReplaceParams = ReplaceUrlParams(urlLink.UrlRewrite, tmpUrlParams);

                    #region MultiSite 
                    portalAlias = ReturnPortalAliasByTabId(tabID);
                    #endregion

                    urlLink.UrlRewrite = urlLink.UrlRewrite + ReplaceParams.Replace("?", "&");
                    int z = 0;
                    while (true)
                    {

                        string UrlTemp = urlLink.Url;
                        if (z > 0)
                        {
                            if (pageExtension != "")
                                UrlTemp = System.Text.RegularExpressions.Regex.Replace(UrlTemp, Regex.Escape(pageExtension) + "$", "-" + z + pageExtension);
                            else
                                UrlTemp = UrlTemp + "-" + z;
                        }
                        if (!DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRules_UrlExists(UrlTemp, urlLink.UrlRewrite))
                        {
                            urlLink.Url = UrlTemp;
                            break;
                        }
                        z++;
                    }

                    parsedUrl = portalAlias + urlLink.Url;
                    if (convertToLowerCase(paInfo.PortalID))
                    {
                        urlLink.Url = urlLink.Url.ToLower();
                        parsedUrl = parsedUrl.ToLower();
                    }
                    try
                    {
                        var cFreeUrls = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                        var nFreeUrl = new ZalneLix_PropertyAgent_FreeUrlRulesInfo();
                        nFreeUrl.TabId = tabID;
                        nFreeUrl.Url = urlLink.Url;
                        nFreeUrl.UrlRewrite = portalAlias != "" ? urlLink.UrlRewrite.Replace(portalAlias, "") : urlLink.UrlRewrite;
                        int retVal = cFreeUrls.Add(nFreeUrl);
                        if (retVal == -1)
                        {
                            ZalneLix_PropertyAgent_FreeUrlRulesInfo item = cFreeUrls.GetItemByUrlRewrite(portalAlias != "" ? urlLink.UrlRewrite.Replace(portalAlias, "") : urlLink.UrlRewrite);
                            if (item != null) parsedUrl = portalAlias + item.Url;
                        }

                    }
                    catch (Exception ex) { throw new ApplicationException(ex.Message); }
                    if (parsedUrl != "")
                        fRetVal = true;
                }
            }

            return fRetVal;
        }
        /// <summary>
        /// Reads only the tab id with the same two parsing rules ParseFreeUrlEx uses, so both must
        /// stay in step to agree on the URL form. Returns -1 when no tab id name is found; TryParse
        /// sets the result to 0 when the value is not a number, and the last tab id in the URL
        /// wins.
        /// </summary>
        private static int getTabIdFromUrl(string urlToParse, string myAlias)
        {
            int nRet = -1;
            string tabIDParamValue = "";
            string urlParams = urlToParse;

            //if mapped to hompage
            if (urlParams.Contains("?") && !Regex.IsMatch(urlToParse, @"^[^?]*/TabId/(\d+)(.*)$", RegexOptions.IgnoreCase))
            {
                urlParams = urlParams.Substring(urlParams.IndexOf('?'), (urlParams.Length - urlParams.IndexOf('?')));
                urlParams = urlParams.Replace("?", "");
                string[] urlParam = urlParams.Split(new Char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                string tmpUrlParams = "";
                if (urlParam.Length > 0)
                {
                    for (int p = 0; p < urlParam.Length; p++)
                    {
                        if (!urlParam[p].ToLower().Contains("tabid="))
                        {
                            if (tmpUrlParams == "")
                                tmpUrlParams = tmpUrlParams + "?" + urlParam[p];
                            else
                                tmpUrlParams = tmpUrlParams + "&" + urlParam[p];
                        }
                        if (urlParam[p].ToLower().StartsWith("tabid="))
                        {
                            tabIDParamValue = urlParam[p].ToLower().Replace("tabid=", string.Empty);
                            if (!string.IsNullOrEmpty(tabIDParamValue))
                            {
                                int.TryParse(tabIDParamValue, out nRet);
                                if (nRet == -1)
                                {
                                    tabIDParamValue = null;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // myAlias is used only here, to cut the scheme and alias from the front before
                // splitting into segments.
                urlParams = myAlias != "" ? urlParams.Replace("http://" + myAlias, "") : urlParams.Replace("http://", "");
                string[] urlParam = urlParams.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string tmpUrlParams = "";

                bool tabIdFound = false;
                int tabIdIndex = -1;
                int tmpUrlParamsIndex = -1;
                if (urlParam.Length > 0)
                {
                    for (int p = 0; p < urlParam.Length; p++)
                    {
                        if (!tabIdFound)
                        {
                            tabIdFound = urlParam[p].ToLower().Contains("tabid");
                        }

                        if (tabIdFound && tabIdIndex == -1)
                        {
                            tabIdIndex = p + 1;
                        }

                        if (tabIdFound && !urlParam[p].ToLower().Contains("tabid"))
                        {
                            if (p > tabIdIndex && p > tmpUrlParamsIndex)
                            {
                                if (urlParam[p].ToLower().Contains("?"))
                                {
                                    string[] reUrlParam = urlParams.Split(new Char[] { '?' }, StringSplitOptions.RemoveEmptyEntries);

                                    tmpUrlParams = tmpUrlParams + "&" + reUrlParam[1];
                                }
                                else if (tmpUrlParams == "")
                                {
                                    if ((p + 1) < urlParam.Length)
                                        tmpUrlParams = tmpUrlParams + "?" + urlParam[p] + "=" + urlParam[(p + 1)];
                                }
                                else if ((p + 1) < urlParam.Length)
                                    tmpUrlParams = tmpUrlParams + "&" + urlParam[p] + "=" + urlParam[(p + 1)];
                                tmpUrlParamsIndex = p + 1;
                            }
                        }
                        if (urlParam[p].ToLower() == "tabid")
                        {
                            if ((p + 1) < urlParam.Length)
                            {
                                tabIDParamValue = urlParam[(p + 1)];

                                if (!string.IsNullOrEmpty(tabIDParamValue))
                                {
                                    int.TryParse(tabIDParamValue, out nRet);
                                    if (nRet == -1)
                                    {
                                        tabIDParamValue = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return nRet;
        }
        /// <summary>
        /// Builds a profile link "/tabpath/profile/username.ext" and a rewrite target with
        /// afv=profile and uid. Usernames are cut to 100 characters and cleaned like property
        /// names; a missing tab or user leaves its part of the Url empty.
        /// </summary>
        private static CategoryLinks GetUserName(string pageExtension, string replaceChar, bool encodeNationalChars, int userId, int tabID)
        {
            string urlUserName = "";
            TabInfo tab = CacheUtils.GetTab(tabID);
            string tabPath = "";
            if (tab != null)
            {
                tabPath = PluginUtils.ReturnTabPathUsingReplaceChar(tab, replaceChar);
                tabPath = tabPath.Replace("//", "/").TrimStart('/');
                var user = UserController.GetUser(tab.PortalID, userId, false);

                if (user != null)
                {
                    urlUserName = user.Username;
                    if (urlUserName.Length > 100)
                        urlUserName = urlUserName.Substring(0, 100);

                    urlUserName = urlUserName.Replace(" ", replaceChar);
                    urlUserName = replaceNotAllowedChars(urlUserName, replaceChar);
                    urlUserName = PluginUtils.ReplaceIllegalCharacters(false, urlUserName, replaceChar);
                    // Tab characters left after cleaning become '/', giving extra path segments;
                    // the property builders below do the same.
                    urlUserName = Regex.Replace(urlUserName, "\t", "/");
                }
            }

            string urlOut = "/" + tabPath + @"/profile/" + urlUserName + pageExtension;

            if (encodeNationalChars)
                urlOut = ReplaceNationalCharacters(urlOut);
            string urlIn = @"/Default.aspx?TabId=" + tabID + "&afv=profile&uid=" + userId;
            var urlLink = new CategoryLinks();
            urlLink.Url = urlOut;
            urlLink.UrlRewrite = urlIn;
            return urlLink;
        }
        /// <summary>
        /// Builds the category link for a property type: tab path "//Listings//For-Sale", name
        /// "Beach House", "-" and ".aspx" give "/Listings/For-Sale/Beach-House.aspx". The rewrite
        /// target names the tab, the agent parameter with value ViewType and the type id parameter.
        /// </summary>
        public static CategoryLinks GetPropertyTypeName(string pageExtension, string replaceChar, bool encodeNationalChars, int propTypeId, int tabID, bool pDefValuesFound)
        {
            string urlPropType = DataProvider.Instance().ZalneLix_PropertyAgent_GetPropertyTypeName(propTypeId);
            // Names are cut to 100 characters before cleaning, so the cleaned part can end up
            // shorter.
            if (urlPropType.Length > 100)
                urlPropType = urlPropType.Substring(0, 100);

            urlPropType = urlPropType.Replace(" ", replaceChar);
            urlPropType = replaceNotAllowedChars(urlPropType, replaceChar);
            urlPropType = PluginUtils.ReplaceIllegalCharacters(false, urlPropType, replaceChar);
            urlPropType = Regex.Replace(urlPropType, "\t", "/");
            string tabPath = "";

            TabInfo tab = CacheUtils.GetTab(tabID);
            if (tab != null)
            {
                tabPath = PluginUtils.ReturnTabPathUsingReplaceChar(tab, replaceChar);
                tabPath = tabPath.Replace("//", "/").TrimStart('/');
            }
            string urlOut = "/" + tabPath + @"/" + urlPropType + pageExtension;

            if (encodeNationalChars)
                urlOut = ReplaceNationalCharacters(urlOut);

            string SEOAgentType = CacheUtils.ReturnSEOAgentTypeByTabId(tabID);
            string SEOPropertyID = CacheUtils.ReturnSEOPropertyIDByTabId(tabID);
            string SEOPropertyTypeID = CacheUtils.ReturnSEOPropertyTypeIDByTabId(tabID);

            // When the incoming URL used the default names, the rewrite target uses them too, so
            // it matches how the page was requested; otherwise the tab's cached names are used.
            if (pDefValuesFound)
            {
                SEOAgentType = Consts._c_SEOAgentType_DefValue;
                SEOPropertyID = Consts._c_SEOPropertyID_DefValue;
                SEOPropertyTypeID = Consts._c_SEOPropertyTypeID_DefValue;
            }
            string urlIn = @"/Default.aspx?TabId=" + tabID + "&" + SEOAgentType + "=ViewType&" + SEOPropertyTypeID + "=" + propTypeId;
            var urlLink = new CategoryLinks();
            urlLink.Url = urlOut;
            urlLink.UrlRewrite = urlIn;
            return urlLink;
        }
        /// <summary>
        /// Builds the detail link for one property. The readable part is the property's value in
        /// the custom field chosen by the portal's default-custom-field setting, or the id itself
        /// when that value is empty, so property 42 without a value gives "/tabpath/42.ext".
        /// </summary>
        public static CategoryLinks GetPropertyValue(string pageExtension, string replaceChar, bool encodeNationalChars, int propId, int tabID, bool pDefValuesFound)
        {
            var ti = CacheUtils.GetTab(tabID);
            // A missing tab leaves portalId at -1, which goes to the settings lookup as is.
            int portalId = -1;
            if (ti != null)
            {
                portalId = ti.PortalID;
            }
            string defaultCustomFieldId = CacheUtils.GetModuleSettings(Consts._c_ZALNELIX_PropertyAgent_DefaultCustomField, "-1", portalId);
            // The second argument "-1" is the fallback given to the settings lookup;
            // Convert.ToInt32 throws if the stored setting is not a whole number.
            string urlPropValue = DataProvider.Instance().ZalneLix_PropertyAgent_GetPropertyValue(propId, System.Convert.ToInt32(defaultCustomFieldId));
            if (string.IsNullOrEmpty(urlPropValue))
            {
                urlPropValue = propId.ToString();
            }
            if (urlPropValue.Length > 100)
                urlPropValue = urlPropValue.Substring(0, 100);

            urlPropValue = urlPropValue.Replace(" ", replaceChar);
            urlPropValue = replaceNotAllowedChars(urlPropValue, replaceChar);
            urlPropValue = PluginUtils.ReplaceIllegalCharacters(false, urlPropValue, replaceChar);
            urlPropValue = Regex.Replace(urlPropValue, "\t", "/");
            string tabPath = "";
            if (ti != null)
            {
                tabPath = PluginUtils.ReturnTabPathUsingReplaceChar(ti, replaceChar);
                tabPath = tabPath.Replace("//", "/").TrimStart('/');
            }
            string urlOut = "/" + tabPath + "/" + urlPropValue + pageExtension;

            if (encodeNationalChars)
                urlOut = ReplaceNationalCharacters(urlOut);

            string SEOAgentType = CacheUtils.ReturnSEOAgentTypeByTabId(tabID);
            string SEOPropertyID = CacheUtils.ReturnSEOPropertyIDByTabId(tabID);
            string SEOPropertyTypeID = CacheUtils.ReturnSEOPropertyTypeIDByTabId(tabID);

            if (pDefValuesFound)
            {
                SEOAgentType = Consts._c_SEOAgentType_DefValue;
                SEOPropertyID = Consts._c_SEOPropertyID_DefValue;
                SEOPropertyTypeID = Consts._c_SEOPropertyTypeID_DefValue;
            }
            // The rewrite target has the form "/Default.aspx?TabId=<tab>&<agent
            // name>=View&<property id name>=<id>".
            string urlIn = @"/Default.aspx?TabId=" + tabID + "&" + SEOAgentType + "=View&" + SEOPropertyID + "=" + propId;
            var urlLink = new CategoryLinks();
            urlLink.Url = urlOut;
            urlLink.UrlRewrite = urlIn;
            return urlLink;
        }
        /// <summary>
        /// Builds a plain tab link, optionally followed by "-" and a search text, with a rewrite
        /// target naming only the tab. It loads the tab through TabController instead of the cache,
        /// and returns a new CategoryLinks with nothing set when the tab is missing. Example with
        /// "-" and ".aspx": tab "Villas" under "Listings" with search "sea view" gives
        /// "/Listings-Villas-sea view.aspx".
        /// </summary>
        public static CategoryLinks GetCBTabPath(string pageExtension, string replaceChar, bool encodeNationalChars, int tabID, string txtSearch)
        {
            var urlLink = new CategoryLinks();
            TabController tabController = new TabController();
            TabInfo tab = tabController.GetTab(tabID);

            if (tab != null)
            {
                string tabName = PluginUtils.ReturnTabPathUsingReplaceChar(tab, replaceChar);

                // replaceNotAllowedChars turns '/' into replaceChar, so with "-" the path
                // "//Listings//Villas" becomes "--Listings--Villas", the "//" cleanup finds
                // nothing, and ReplaceIllegalCharacters then reduces it to "Listings-Villas".
                tabName = replaceNotAllowedChars(tabName, replaceChar);
                tabName = tabName.Replace("//", "/").TrimStart('/');

                tabName = PluginUtils.ReplaceIllegalCharacters(false, tabName, replaceChar);
                if (!string.IsNullOrEmpty(txtSearch))
                {
                    // Only ReplaceIllegalCharacters touches the search text, so spaces and other
                    // characters in it stay.
                    txtSearch = PluginUtils.ReplaceIllegalCharacters(false, txtSearch, replaceChar);
                    tabName = tabName + "-" + txtSearch;
                }
                string url = "/" + tabName + pageExtension;
                if (encodeNationalChars)
                {
                    url = PluginUtils.ReplaceNationalCharacters(url);
                }
                string urlIn = @"/Default.aspx?TabId=" + tabID;
                urlLink.Url = url;
                urlLink.UrlRewrite = urlIn;
            }

            return urlLink;
        }
        /// <summary>
        /// Returns pUrlParams without the pairs already found in pUrl, matched as case-insensitive
        /// substrings. Example: pUrl "/Default.aspx?TabId=5&amp;a=View&amp;pid=7" and pUrlParams
        /// "?pid=7&amp;lang=en": "pid=7" is in pUrl but has no '&amp;' before it in pUrlParams, so
        /// its '?' form is removed, leaving "&amp;lang=en".
        /// </summary>
        public static string ReplaceUrlParams(string pUrl, string pUrlParams)
        {
            string retVal = pUrlParams;
            string[] urls = pUrlParams.Replace("?", "").Split('&');
            foreach (string urlItem in urls)
            {
                if (urlItem != "")
                {
                    string tempUrl = Regex.Escape(urlItem);
                    if (Regex.IsMatch(pUrl, tempUrl, RegexOptions.IgnoreCase))
                    {
                        // The '&' form is removed first and the '?' form only if the pair is still
                        // present, which covers the first pair in the list.
                        retVal = Regex.Replace(retVal, "&" + tempUrl, "", RegexOptions.IgnoreCase);
                        if (Regex.IsMatch(retVal, tempUrl, RegexOptions.IgnoreCase))
                        {
                            retVal = Regex.Replace(retVal, "\\?" + tempUrl, "", RegexOptions.IgnoreCase);
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Removes backticks, dots, parentheses, asterisks and quote-like marks, and turns spaces
        /// and URL-reserved characters such as '&amp;', '/', '?' and '#' into replaceChar. It also
        /// applies the "[L]" and Log Viewer rewrites used for tab names.
        /// </summary>
        private static string replaceNotAllowedChars(string input, string replaceChar)
        {
            input = Regex.Replace(input, "`", "");
            input = Regex.Replace(input, @"\.", "");
            input = Regex.Replace(input, "\\(", "");
            input = Regex.Replace(input, "\\)", "");
            input = Regex.Replace(input, @"\*", "");
            return Regex.Replace(Regex.Replace(input.Replace("[L]", "").Replace("Log Viewer", "Event Viewer").Replace(" ", replaceChar), "([\\´\\!\\:\\;\\'\\`\\%\\\"])", ""), "([\\´\\&\\$\\+\\,\\/\\=\\?\\@\\~\\#\\<\\>\\\\\\.\\\\*])", replaceChar);
        }
        /// <summary>
        /// Reads the portal's upper-to-lower setting with "True" as the fallback; Convert.ToBoolean
        /// throws if the stored text is neither true nor false.
        /// </summary>
        private static bool convertToLowerCase(int pPortalId)
        {
            return System.Convert.ToBoolean(CacheUtils.GetModuleSettings(Consts._c_ZALNELIX_PropertyAgent_CONVERT_UPPER_TO_LOWER, true.ToString(), pPortalId));
        }
    }
}
