// Stand-in for DotNetNuke: the common helpers the plug-in calls (Globals, DataCache, Null, CBO).
using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Web;

namespace DotNetNuke.Common
{
    public class Globals
    {
        public static DataTable ConvertDataReaderToDataTable(IDataReader reader)
        {
            using (reader)
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }
    }
}

namespace DotNetNuke.Common.Utilities
{
    public class DataCache
    {
        public static object GetCache(string cacheKey)
        {
            return HttpRuntime.Cache[cacheKey];
        }

        public static void SetCache(string cacheKey, object objObject)
        {
            HttpRuntime.Cache.Insert(cacheKey, objObject);
        }
    }

    public class Null
    {
        /// <summary>
        /// DNN's null values (-1 for numbers, "" for strings, no object) become objDBNull
        /// </summary>
        public static object GetNull(object objField, object objDBNull)
        {
            // Only a boxed Int32 of -1 and the empty string count as null here; DNN's Null.IsNull
            // also treats its other null values, such as DateTime.MinValue, as null.
            if (objField == null || objField.Equals(-1) || objField.Equals(string.Empty))
            {
                return objDBNull;
            }
            return objField;
        }
    }

    public class CBO
    {
        public static object FillObject(IDataReader dr, Type objType)
        {
            using (dr)
            {
                return dr.Read() ? CreateObject(dr, objType) : null;
            }
        }

        public static ArrayList FillCollection(IDataReader dr, Type objType)
        {
            ArrayList list = new ArrayList();
            using (dr)
            {
                while (dr.Read())
                {
                    list.Add(CreateObject(dr, objType));
                }
            }
            return list;
        }

        private static object CreateObject(IDataReader dr, Type objType)
        {
            object obj = Activator.CreateInstance(objType);
            for (int i = 0; i < dr.FieldCount; i++)
            {
                PropertyInfo property = objType.GetProperty(dr.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A DBNull column leaves the property at its default here, whereas DNN's CBO sets
                // it to the DNN null value for its type, such as -1 for an integer.
                if (property != null && property.CanWrite && !dr.IsDBNull(i))
                {
                    property.SetValue(obj, Convert.ChangeType(dr.GetValue(i), property.PropertyType), null);
                }
            }
            return obj;
        }
    }
}
