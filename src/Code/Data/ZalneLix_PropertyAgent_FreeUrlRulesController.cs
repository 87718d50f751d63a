using System;
using System.Collections;
using System.Data;

using DotNetNuke.Common.Utilities;

namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Data
{
    /// <summary>
    /// SQL data access object for performing data actions against FreeUrlRules
    /// </summary>
    public class ZalneLix_PropertyAgent_FreeUrlRulesController
    {

        /// <summary>
        /// Adds a new ZalneLix_PropertyAgent_FreeUrlRulesInfo record
        /// </summary>
        /// <param name="zalneLixCBFreeUrlRules">A populated instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo</param>
        /// <returns>An integer value indicating the primary id value of the new record</returns>
        public int Add(ZalneLix_PropertyAgent_FreeUrlRulesInfo zalneLixCBFreeUrlRules)
        {
            // The new id comes from the database rather than from the instance; any CatRuleId
            // already set on the argument is ignored.
            return DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesAdd(zalneLixCBFreeUrlRules.Url, zalneLixCBFreeUrlRules.UrlRewrite, zalneLixCBFreeUrlRules.TabId);
        }

        /// <summary>
        /// Saves a ZalneLix_PropertyAgent_FreeUrlRulesInfo record that has been previously persisted to the database
        /// </summary>
        /// <param name="zalneLixCBFreeUrlRules">A populated instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo to be saved</param>
        public void Update(ZalneLix_PropertyAgent_FreeUrlRulesInfo zalneLixCBFreeUrlRules)
        {
            // The row to overwrite is chosen by CatRuleId, so the instance must carry the id of an
            // existing record, for example one returned by GetItem or GetAll.
            DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesUpdate(zalneLixCBFreeUrlRules.CatRuleId, zalneLixCBFreeUrlRules.Url, zalneLixCBFreeUrlRules.UrlRewrite, zalneLixCBFreeUrlRules.TabId);
        }

        /// <summary>
        /// Removes a ZalneLix_PropertyAgent_FreeUrlRulesInfo record from the database based on the record''s primary key
        /// </summary>
        /// <param name="catRuleId">An Int32 value representing the primary key value of the record to be deleted</param>
        public void Delete(int catRuleId)
        {
            DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesDelete(catRuleId);
        }

        /// <summary>
        /// Returns a populated instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo
        /// </summary>
        /// <param name="catRuleId">Instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo that represents the requested data</param>
        public ZalneLix_PropertyAgent_FreeUrlRulesInfo GetItem(int catRuleId)
        {
            ZalneLix_PropertyAgent_FreeUrlRulesInfo obj;
            using (IDataReader dr = DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesGet(catRuleId))
            {
                // FillObject maps only the first row and returns null when the reader is empty, so
                // callers must handle a missing record. The using block releases the reader and
                // its connection even if mapping throws.
                obj = (ZalneLix_PropertyAgent_FreeUrlRulesInfo)CBO.FillObject(dr, typeof(ZalneLix_PropertyAgent_FreeUrlRulesInfo));
            }

            return obj;
        }

        /// <summary>
        /// Returns a populated instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo
        /// </summary>
        /// <param name="UrlRewrite">Instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo that represents the requested data</param>
        public ZalneLix_PropertyAgent_FreeUrlRulesInfo GetItemByUrlRewrite(string UrlRewrite)
        {
            ZalneLix_PropertyAgent_FreeUrlRulesInfo obj;
            using (IDataReader dr = DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRules_GetByUrlRewrite(UrlRewrite))
            {
                // If several rows share this rewrite target, only the first one returned is
                // mapped.
                obj = (ZalneLix_PropertyAgent_FreeUrlRulesInfo)CBO.FillObject(dr, typeof(ZalneLix_PropertyAgent_FreeUrlRulesInfo));
            }

            return obj;
        }

        /// <summary>
        /// Get a count of all records
        /// </summary>
        /// <returns>An integer value representing the total record count</returns>
        public int CountAll()
        {
            return DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesCountAll();
        }

        /// <summary>
        /// Returns a List collection of ZalneLix_PropertyAgent_FreeUrlRulesInfo
        /// </summary>
        public ArrayList GetAll()
        {
            ArrayList arr;
            using (IDataReader dr = DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesGetAll())
            {
                // When there are no rows, the result is an empty list, not null.
                arr = CBO.FillCollection(dr, typeof(ZalneLix_PropertyAgent_FreeUrlRulesInfo));
            }

            return arr;
        }

        /// <summary>
        ///  Deletes all records from the table and resets the Identity seed value to 1
        /// </summary>
        public void DeleteAll()
        {
            DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRulesDeleteAll();
        }

        /// <summary>
        /// Returns a populated instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo
        /// </summary>
        /// <param name="url">Instance of ZalneLix_PropertyAgent_FreeUrlRulesInfo that represents the requested data</param>
        public ZalneLix_PropertyAgent_FreeUrlRulesInfo GetItemByUrl(string url)
        {
            ZalneLix_PropertyAgent_FreeUrlRulesInfo obj;
            using (IDataReader dr = DataProvider.Instance().ZalneLix_PropertyAgent_FreeUrlRules_GetByUrl(url))
            {
                // SEOPlugin looks up rules through this method on every rewrite request. When more
                // than one rule has the same Url, only the first row returned is used.
                obj = (ZalneLix_PropertyAgent_FreeUrlRulesInfo)CBO.FillObject(dr, typeof(ZalneLix_PropertyAgent_FreeUrlRulesInfo));
            }

            return obj;
        }

    }
}
