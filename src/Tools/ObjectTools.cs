/*
 * Reflection helpers that work on whole objects. They copy same-named properties between possibly
 * different types and compare two objects by their XML serialization. They also trim string
 * properties in place. Copy matching ignores name case and nullable wrappers, and equality relies
 * on XmlTools.Serialize, so it inherits that serializer's requirements on T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace PELDERIX.POST.Utility.Tools
{
    public static class ObjectTools
    {
        /// <summary>
        /// 物件類型轉換clone
        /// </summary>
        /// <param name="source">物件來源</param>
        /// <param name="target">物件目標</param>
        /// <param name="IsOverWriter">強制覆蓋</param>
        public static void CloneProperties(object source, object target, bool IsOverWriter = true)
        {
            Type targetType = target.GetType();

            foreach (PropertyInfo prop in source.GetType().GetProperties())
            {
                // A match needs the same name ignoring case, a setter, and a target type that
                // accepts the source type once nullable wrappers are removed, so int? copies into
                // int and the reverse.
                List<PropertyInfo> targetProp = targetType.GetProperties().Where(r => r.Name.ToUpper() == prop.Name.ToUpper() && r.CanWrite && ListTools.HandleNullable(r.PropertyType).IsAssignableFrom(ListTools.HandleNullable(prop.PropertyType))).ToList();

                // The first match is used; target properties without a matching source are left
                // alone.
                if (targetProp != null && targetProp.Count() > 0)
                    targetProp[0].SetValue(target, prop.GetValue(source, null), null);

            }
        }
        /// <summary>
        /// 比較物件值是否相同
        /// </summary>
        /// <typeparam name="T">物件型別</typeparam>
        /// <param name="obj1">比較物件1</param>
        /// <param name="obj2">比較物件2</param>
        /// <returns>是否相同</returns>
        public static bool EqualsObject<T>(T obj1, T obj2)
        {
            String XmlString1 = String.Empty;
            String XmlString2 = String.Empty;


            // Objects that cannot be serialized compare unequal; members that XmlSerializer leaves
            // out, such as read-only or non-public ones, are not compared.
            bool IsSerialize1 = XmlTools.Serialize<T>(obj1, System.Text.Encoding.Default, out XmlString1);
            bool IsSerialize2 = XmlTools.Serialize<T>(obj2, System.Text.Encoding.Default, out XmlString2);


            return IsSerialize1 && IsSerialize2 && XmlString1.Equals(XmlString2);
        }
        /// <summary>
        /// 移除物件的屬性中所有字串值的前後空白
        /// </summary>
        /// <typeparam name="T">物件類別</typeparam>
        /// <param name="obj">物件</param>
        /// <returns>物件</returns>
        public static T TrimPropertiesValue<T>(T obj)
        {
            object val;

            foreach (PropertyInfo item in obj.GetType().GetProperties())
            {
                if (item.PropertyType == typeof(string) && item.CanWrite)
                {
                    val = item.GetValue(obj, null);
                    // Null strings stay null; the object is changed in place and returned.
                    item.SetValue(obj, val != null ? Convert.ToString(val).Trim() : val);
                }
            }
            return obj;
        }
    }
}
