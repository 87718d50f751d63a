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
            if (urlToParse == "/" || urlToParse == "")
            {
                parsedUrl = "";
                return false;
            }

            if ((Regex.IsMatch(urlToParse, "login", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "ctl/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "ctli/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse, "returnurl", RegexOptions.IgnoreCase)))
            {
                parsedUrl = "";
                return false;
            }

            return PluginUtils.ParseFreeUrlEx(urlToParse, out parsedUrl, pageExtension, replaceChar, encodeNationalChars);
        }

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

                if (urlToParse == "/" || Regex.IsMatch(urlToParse, @"\.axd$", RegexOptions.IgnoreCase) || Regex.IsMatch(urlToParse, @"\.js$", RegexOptions.IgnoreCase))
                {
                    return false;
                }

                if (Regex.IsMatch(urlToParse, @"^[^?]*/TabId/(\d+)(.*)$", RegexOptions.IgnoreCase))
                {
                    if ((Regex.IsMatch(urlToParse + sendTo, "login", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "ctl/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "ctli/", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "returnurl", RegexOptions.IgnoreCase)) || (Regex.IsMatch(urlToParse + sendTo, "Host", RegexOptions.IgnoreCase)))
                    {
                        parsedUrl = "";
                        return false;
                    }

                    returnValue = PluginUtils.ParseFreeUrlEx(urlToParse + sendTo, out parsedUrl, pageExtension, replaceChar, encodeNationalChars);

                    returnValue = false;
                }

                string[] retVal = urlToParse.Split('/');
                PortalAliasInfo portalAlias = null;
                string retString = "";

                if (retVal.Length > 0)
                {
                    foreach (string s in retVal)
                    {
                        if (retString == "")
                            retString = s;
                        else
                            retString = retString + "/" + s;

                        if (portalAlias == null)
                            portalAlias = PortalSettings.GetPortalAliasInfo(retString);
                        else
                        {
                            PortalAliasInfo paInfo = PortalSettings.GetPortalAliasInfo(retString);
                            if (paInfo != null)
                                break;
                            else
                                retString = retString.Replace("/" + s, "");
                        }
                    }
                }

                string newString;
                //Try to find defined parameter
                if (retString != "")
                    newString = Regex.Replace(urlToParse, Regex.Escape(retString), "");
                else
                    newString = urlToParse;

                if (newString == "/")
                    return false;

                ZalneLix_PropertyAgent_FreeUrlRulesController ctrFreeUrlRules = new ZalneLix_PropertyAgent_FreeUrlRulesController();
                ZalneLix_PropertyAgent_FreeUrlRulesInfo infFreeUrlRules = ctrFreeUrlRules.GetItemByUrl(newString + sendTo);
                if (infFreeUrlRules == null)
                    infFreeUrlRules = ctrFreeUrlRules.GetItemByUrl(newString);

                if (infFreeUrlRules != null)
                {
                    parsedUrl = "~/" + infFreeUrlRules.UrlRewrite;
                }
                if (parsedUrl != "")
                    returnValue = true;
                return returnValue;

            }
            catch(Exception exc)
            {
                ExceptionLogController log = new ExceptionLogController();
                log.AddLog(exc);
                throw new Exception(exc.Message);
            }
        }
    }
}
