/*
 * Maps DataTable rows onto objects by reflection, filling writable public properties whose names
 * match columns, and adds helpers for null-aware field reads and trimming string cells. When
 * conversion is on, column names such as ORDER_NO are rewritten to OrderNo on a copy of the table
 * before matching, so upper snake-case columns fill PascalCase properties. ToList and ToObject
 * read the property list once and pass each row to CreateItemFromRow. That method parses each
 * value according to its property type. It skips database nulls, missing columns, read-only
 * properties and enum properties other than DayOfWeek.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace PELDERIX.POST.Utility.Tools
{
    public static class DataTableTools
    {
        /// <summary>
        /// 表格轉物件
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="tableSource">表格來源</param>
        /// <returns>強行轉型List列表</returns>
        public static List<T> ToList<T>(this DataTable tableSource, bool ConvertColumnName = true) where T : new()
        {
            DataTable tblSource;

            // With conversion on, rows are read from a renamed copy; CreateItemFromRow receives
            // the same flag and renames the row's table again for each row.
            if (ConvertColumnName)
                tblSource = reColumnName(tableSource);
            else
                tblSource = tableSource;

            List<T> pReturnValue = new List<T>();

            // With conversion off, a null table yields an empty list.
            if (tblSource != null)
            {
                // Get a list of all of the properties in the class that we are going to try and fill.
                IList<PropertyInfo> properties = (typeof(T).GetProperties()).ToList();

                // Process each row in the DataTable
                foreach (DataRow row in tblSource.Rows)
                {
                    // Initialize our return value.
                    T newObject = CreateItemFromRow<T>(row, properties, ConvertColumnName);

                    // Add our newly created object to our list.
                    pReturnValue.Add(newObject);
                }
            }

            return pReturnValue;
        }
        /// <summary>
        /// 表格轉物件
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="rowSource">表格來源</param>
        /// <returns>強行轉型List列表</returns>
        public static List<T> ToList<T>(this DataRow[] rowSource, bool ConvertColumnName = true) where T : new()
        {
            List<T> pReturnValue = new List<T>();

            // Each row's own Table is used for column lookups in CreateItemFromRow, so rows may
            // come from different tables; a null array gives an empty list.
            if (rowSource != null)
            {
                // Get a list of all of the properties in the class that we are going to try and fill.
                IList<PropertyInfo> properties = (typeof(T).GetProperties()).ToList();

                // Process each row in the DataTable
                foreach (DataRow row in rowSource)
                {
                    // Initialize our return value.
                    T newObject = CreateItemFromRow<T>(row, properties, ConvertColumnName);

                    // Add our newly created object to our list.
                    pReturnValue.Add(newObject);
                }
            }

            return pReturnValue;
        }
        /// <summary>
        /// 轉型類別
        /// </summary>
        /// <typeparam name="T">物件類別</typeparam>
        /// <param name="row">單列資料</param>
        /// <param name="properties">類別屬性</param>
        /// <returns>物件</returns>
        private static T CreateItemFromRow<T>(DataRow row, IList<PropertyInfo> properties, bool isColumnName = true) where T : new()
        {
            // Properties with no matching column or a skipped value keep the defaults from the
            // parameterless constructor.
            T pReturnValue = new T();

            if (isColumnName)
            {
                // The whole table is copied for every row, and the row at the same index in the
                // copy is used; the row must be in its table's Rows collection, since a detached
                // row gives index -1, which the indexer rejects.
                DataTable tblSource = reColumnName(row.Table);
                int idx = row.Table.Rows.IndexOf(row);
                row = tblSource.Rows[idx];
            }

            foreach (PropertyInfo property in properties)
            {
                // 若屬性值不存在或屬性唯讀,則跳過
                if (!row.Table.Columns.Contains(property.Name) || !property.CanWrite)
                    continue;

                object columnValue = row[property.Name];

                // Database nulls leave the property at its default.
                if (columnValue == DBNull.Value)
                    continue;

                if (property.PropertyType == typeof(DayOfWeek))
                {
                    // Enum.Parse accepts a name such as Monday or a numeric string such as 1;
                    // unparsable text throws and is not caught here.
                    DayOfWeek day = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), row[property.Name].ToString());
                    property.SetValue(pReturnValue, day, null);
                }
                // Process Datetime
                else if (property.PropertyType == typeof(DateTime) || property.PropertyType == typeof(DateTime?))
                {
                    DateTime pDate = DateTime.MinValue;

                    // Parsing goes through ToString with the current culture; text that fails to
                    // parse leaves the property unset.
                    if (DateTime.TryParse(columnValue.ToString(), out pDate))
                        property.SetValue(pReturnValue, pDate, null);
                }
                // Process Bloolean
                else if (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?))
                {
                    bool pBool = false;

                    // Int columns map 0 to false and any other number to true; other columns must
                    // read True or False ignoring case, so Y or 1 stored as text is skipped.
                    if (row.Table.Columns[property.Name].DataType == typeof(int))
                        property.SetValue(pReturnValue, Convert.ToBoolean(columnValue), null);
                    else
                        if (bool.TryParse(columnValue.ToString(), out pBool))
                            property.SetValue(pReturnValue, pBool, null);
                }
                // Process Integer
                else if (property.PropertyType == typeof(int) || property.PropertyType == typeof(int?))
                {
                    int pInt = 0;

                    // TryParse only checks the text and Convert.ToInt32 does the conversion, so a
                    // string column holding 12.0 is skipped because its text is not a plain
                    // integer.
                    if (int.TryParse(columnValue.ToString(), out pInt))
                        property.SetValue(pReturnValue, Convert.ToInt32(columnValue), null);
                }
                // Process Decimal
                else if (property.PropertyType == typeof(decimal) || property.PropertyType == typeof(decimal?))
                {
                    decimal pDec = new decimal(0);

                    if (decimal.TryParse(columnValue.ToString(), out pDec))
                        property.SetValue(pReturnValue, pDec, null);
                }
                else if (ListTools.HandleNullable(property.PropertyType).IsEnum)
                    continue;
                else if (property.PropertyType == typeof(string))
                    property.SetValue(pReturnValue, columnValue.ToString(), null);
                else
                    property.SetValue(pReturnValue, Convert.ChangeType(columnValue, ListTools.HandleNullable(property.PropertyType)), null);
            }

            return pReturnValue;
        }

        /// <summary>
        /// DataRow轉換為物件
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="row">DataRow</param>
        /// <returns>物件</returns>
        public static T ToObject<T>(this DataRow row, bool ConvertColumnName = true) where T : new()
        {
            T pReturnValue = new T();

            // A null row returns default(T), which is null for reference types, rather than the
            // instance built above.
            if (row == null)
                return default(T);

            // Get a list of all of the properties in the class that we are going to try and fill.
            IList<PropertyInfo> properties = (typeof(T).GetProperties()).ToList();

            pReturnValue = CreateItemFromRow<T>(row, properties, ConvertColumnName);

            return pReturnValue;
        }

        /// <summary>
        /// 欄位名稱轉換
        /// </summary>
        /// <param name="dtSource">原始表格</param>
        /// <returns>轉換欄位名稱表格</returns>
        private static DataTable reColumnName(DataTable dtSource)
        {
            // Renaming happens on a copy so the caller's column names stay unchanged.
            DataTable dtReturn = dtSource.Copy();

            for (int i = 0; i < dtReturn.Columns.Count; i++)
            {
                string colName = dtReturn.Columns[i].ColumnName;

                dtReturn.Columns[i].ColumnName = ConvertCamelCase(colName);
            }

            return dtReturn;
        }
        /// <summary>
        /// 字串轉換
        /// </summary>
        /// <param name="word">原始字串</param>
        /// <returns>處理後字串</returns>
        private static string ConvertCamelCase(string word)
        {
            StringBuilder strBuilder = new StringBuilder();
            // Example: ORDER_NO lowers to order_no and splits into order and no, which become
            // Order and No, giving OrderNo.
            string[] words = word.ToLower().Split('_');

            foreach (string str in words)
            {
                if (Regex.IsMatch(str, @"^[a-z]"))
                {
                    // Subtracting 32 turns an ASCII lowercase letter into its uppercase form;
                    // parts starting with a digit, and empty parts from doubled underscores, are
                    // appended unchanged.
                    strBuilder.Append(Convert.ToChar(str[0] - 32).ToString() + str.Substring(1));
                }
                else
                    strBuilder.Append(str);
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// 依發EntityFramework機制訪查欄位設定值,若為null或空白則預設為null
        /// </summary>
        /// <typeparam name="T">歐面型別</typeparam>
        /// <param name="row">DataRow</param>
        /// <param name="columnName">欄位名稱</param>
        /// <returns>T值屬性</returns>
        public static T FieldOrDefault<T>(this DataRow row, string columnName)
        {
            T pReturnValue;

            if (typeof(T) == typeof(string))
            {
                if (!row.IsNull(columnName))
                {
                    pReturnValue = row.Field<T>(columnName);

                    // Whitespace-only or empty strings come back as null, but a non-blank value is
                    // returned untrimmed, so "  abc " keeps its spaces.
                    if (!string.IsNullOrEmpty(pReturnValue.ToString().Trim()))
                        return row.Field<T>(columnName);
                    else
                        return default(T);
                }
                else
                    return default(T);
            }
            else
            {
                // Field<T> needs T to match the column type; value types get default(T) for a
                // database null, for example 0 for int.
                if (!row.IsNull(columnName))
                    return row.Field<T>(columnName);
                else
                    return default(T);
            }

        }
        /// <summary>
        /// 移除string前後空白
        /// </summary>
        /// <param name="src">DataTable</param>
        /// <returns>DataTable</returns>
        public static DataTable TrimTableValue(DataTable src)
        {
            // String column indexes are found once so that each row only touches those cells.
            List<int> pColumnIdx = new List<int>();

            for (int i = 0; i < src.Columns.Count; i++)
            {
                if (src.Columns[i].DataType == typeof(string))
                {
                    pColumnIdx.Add(i);
                }
            }

            int[] pIdx = pColumnIdx.ToArray();

            foreach (DataRow item in src.Rows)
            {
                for (int i = 0; i < pIdx.Length; i++)
                {
                    // Cells are rewritten in the caller's table, and the same instance is
                    // returned.
                    if (item[pIdx[i]] != null && item[pIdx[i]] != DBNull.Value)
                        item[pIdx[i]] = item[pIdx[i]].ToString().Trim();
                }
            }

            return src;

        }
    }
}
