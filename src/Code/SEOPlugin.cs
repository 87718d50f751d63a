/*
 * Decides whether a requested URL should be rewritten and, if so, to what. Login, control,
 * return-URL and host paths are excluded. General URL parsing is handed to
 * PluginUtils.ParseFreeUrlEx. The rewrite path also strips the portal alias from the front of the
 * URL and looks up a stored free URL rule, first with the query part appended and then without it.
 * A matching rule yields a "~/"-rooted target.
 */
using System;
using System.Text.RegularExpressions;

using ZalneLix.PropertyAgent.SEOUP.Plugin.Utils;
using ZalneLix.PropertyAgent.SEOUP.Plugin.Data;

using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Log.EventLog;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin
{
    public class SEOPlugin
    {
        public bool ParseUrl42x(string urlToParse, out string parsedUrl, string pageExtension, string replaceChar, bool encodeNationalChars)
        {
            // An empty or root URL has nothing to parse, so false is returned with an empty
            // result.
            if (urlToParse == "/" || urlToParse == "")
            {
                parsedUrl = "";
                return false;
            }

            // These are unanchored, case-insensitive matches, so the words may appear anywhere in
            // the URL. For example "/Admin/LOGIN.aspx" is rejected.
            if ((Regex.IsMatch(urlToParse, "login", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "ctl/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "ctli/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "returnurl", RegexOptions.IgnoreCase)))
            {
                parsedUrl = "";
                return false;
            }

            return PluginUtils.ParseFreeUrlEx(urlToParse, out parsedUrl, pageExtension, replaceChar, encodeNationalChars);
        }

        /// <summary>
        /// The try block cannot throw, so this returns true and leaves exceptionMsg untouched.
        /// </summary>
        public bool Enable42x(string pageExtension, string replaceChar, bool encodeNationalChars, ref string exceptionMsg)
        {
            bool returnFlag = false;
            try
            {
                returnFlag = true;
            }
            catch (Exception ex)
            {
                exceptionMsg = ex.StackTrace + "\r\n" + ex.Message;
                return returnFlag;
            }
            return true;
        }

        public bool ParseRewriteUrlEx42x(string urlToParse, string sendTo, out string parsedUrl, string pageExtension, string replaceChar, bool encodeNationalChars, out int httpStatus)
        {
            try
            {
                bool returnValue = false;
                httpStatus = 200;
                parsedUrl = "";

                // Root requests and .axd or .js resources are never rewritten; a URL that merely
                // contains ".js" elsewhere still goes on.
                if (urlToParse == "/" || Regex.IsMatch(urlToParse, @"\.axd$", RegexOptions.IgnoreCase) || Regex.IsMatch(urlToParse, @"\.js$", RegexOptions.IgnoreCase))
                {
                    return false;
                }

                if (Regex.IsMatch(urlToParse, @"^[^?]*/TabId/(\d+)(.*)$", RegexOptions.IgnoreCase))
                {
                    // The same exclusions as ParseUrl42x apply here, plus "Host", and they are
                    // tested on the URL and sendTo joined together.
                    if ((Regex.IsMatch(urlToParse + sendTo, "login", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "ctl/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "ctli/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "returnurl", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "Host", RegexOptions.IgnoreCase)))
                    {
                        parsedUrl = "";
                        return false;
                    }

                    // parsedUrl keeps whatever this call produces. If no stored rule is found
                    // later, a non-empty parsedUrl still makes the method return true at the end.
                    returnValue = PluginUtils.ParseFreeUrlEx(urlToParse + sendTo, out parsedUrl, pageExtension, replaceChar, encodeNationalChars);

                    returnValue = false;
                }

                // Finds the longest registered portal alias at the start of the URL. For
                // "site.com/en/page" with alias "site.com" found first, "site.com/en" is tried
                // next. If it is not an alias, "/en" is cut back off and "site.com/page" is tried.
                // If it is an alias, the loop stops with "site.com/en". Segments before the first
                // match keep accumulating.
                string[] urlParts = urlToParse.Split('/');
                PortalAliasInfo portalAlias = null;
                string httpAlias = "";

                if (urlParts.Length > 0)
                {
                    foreach (string s in urlParts)
                    {
                        if (httpAlias == "")
                            httpAlias = s;
                        else
                            httpAlias = httpAlias + "/" + s;

                        if (portalAlias == null)
                            portalAlias = PortalSettings.GetPortalAliasInfo(httpAlias);
                        else
                        {
                            PortalAliasInfo paInfo = PortalSettings.GetPortalAliasInfo(httpAlias);
                            if (paInfo != null)
                                break;
                            else
                                httpAlias = httpAlias.Remove(httpAlias.Length - s.Length - 1);
                        }
                    }
                }

                string urlWithoutAlias;
                //Try to find defined parameter
                if (httpAlias != "")
                    urlWithoutAlias = Regex.Replace(urlToParse, Regex.Escape(httpAlias), "");
                else
                    urlWithoutAlias = urlToParse;

                // A URL that is only the alias and a slash maps to the portal home page and is
                // left alone.
                if (urlWithoutAlias == "/")
                    return false;

                ZalneLix_PropertyAgent_FreeUrlRulesController ctrFreeUrlRules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                // The more specific key, the path plus sendTo, wins. The bare path is the
                // fallback.
                ZalneLix_PropertyAgent_FreeUrlRulesInfo infFreeUrlRules = ctrFreeUrlRules.GetItemByUrl(urlWithoutAlias + sendTo);
                if (infFreeUrlRules == null)
                    infFreeUrlRules = ctrFreeUrlRules.GetItemByUrl(urlWithoutAlias);

                if (infFreeUrlRules != null)
                {
                    // For UrlRewrite "Default.aspx?TabId=5" the result is
                    // "~/Default.aspx?TabId=5".
                    parsedUrl = "~/" + infFreeUrlRules.UrlRewrite;
                }
                if (parsedUrl != "")
                    returnValue = true;
                return returnValue;

            }
            catch(Exception exc)
            {
                // The error is logged through the platform's exception log and then thrown again
                // as a new Exception that carries only the original message.
                ExceptionLogController log = new ExceptionLogController();
                log.AddLog(exc);
                throw new Exception(exc.Message);
            }
        }
    }
}
