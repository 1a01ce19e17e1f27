/*
 * Builds a DataTable from a typed list, with one column per public property and one row per item.
 * Column names can be turned into upper snake case, the reverse of the renaming in DataTableTools.
 * Nullable property types are unwrapped because DataColumn does not accept Nullable<T>, and other
 * tools reuse HandleNullable for the same unwrapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;

namespace PELDERIX.POST.Utility.Tools
{
    public static class ListTools
    {
        /// <summary>
        /// List轉DataTable
        /// </summary>
        /// <typeparam name="T">物件類別</typeparam>
        /// <param name="data">列表</param>
        /// <param name="ConvertColumnName">是否轉換x_x轉成大寫混和</param>
        /// <returns>DataTable</returns>
        public static DataTable ToDataTable<T>(this IList<T> data, bool ConvertColumnName = true)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            string name;
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                name = ConvertColumnName ? reColumnName(prop.Name) : prop.Name;
                table.Columns.Add(name, HandleNullable(prop.PropertyType));
            }
            // One buffer is reused for every row; Rows.Add copies the values into the new row.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// 欄位名稱轉換大寫混合
        /// </summary>
        /// <param name="propName">原始名稱</param>
        /// <returns>轉譯名稱</returns>
        private static string reColumnName(string propName)
        {
            // An underscore goes before each capital that is not at a word start, then everything
            // is uppercased: OrderNo gives ORDER_NO and ID gives I_D.
            return Regex.Replace(propName, @"(\B[A-Z])", "_$1").ToUpper();
        }

        /// <summary>
        /// 處理泛類型問題
        /// </summary>
        /// <param name="type">型別</param>
        /// <returns>實際型別</returns>
        internal static Type HandleNullable(Type type)
        {
            // int? becomes int; non-nullable types pass through.
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
