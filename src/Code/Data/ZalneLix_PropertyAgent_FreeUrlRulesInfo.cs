/*
 * Holds one free URL rule record: its rule id, source URL, rewrite target and tab id, exposed as
 * plain get/set properties. Equality and hashing depend only on CatRuleId. Two instances with the
 * same id are therefore equal and share a hash key even when their URLs or tab differ.
 */
using System;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Data
{
    /// <summary>
    /// Represents a record of ZalneLix_PropertyAgent_FreeUrlRulesInfo
    /// </summary>
    public class ZalneLix_PropertyAgent_FreeUrlRulesInfo
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        public ZalneLix_PropertyAgent_FreeUrlRulesInfo()
        {
        }

        // local property declarations
        int _mCatRuleId;
        string _mUrl;
        string _mUrlRewrite;
        int _mTabId;

        public int CatRuleId
        {
            get { return _mCatRuleId; }
            set { _mCatRuleId = value; }
        }

        public string Url
        {
            get { return _mUrl; }
            set { _mUrl = value; }
        }

        public string UrlRewrite
        {
            get { return _mUrlRewrite; }
            set { _mUrlRewrite = value; }
        }

        public int TabId
        {
            get { return _mTabId; }
            set { _mTabId = value; }
        }

        public override bool Equals(object obj)
        {
            // Comparing exact runtime types, rather than testing assignability, means an instance
            // of a derived type never equals a base instance with the same id.
            if ((obj == null) || (GetType() != obj.GetType()))
            {
                return false;
            }

            ZalneLix_PropertyAgent_FreeUrlRulesInfo compareObj = (ZalneLix_PropertyAgent_FreeUrlRulesInfo)obj;
            return _mCatRuleId.Equals(compareObj.CatRuleId);
        }

        public override int GetHashCode()
        {
            return _mCatRuleId.GetHashCode();
        }

    }
}
