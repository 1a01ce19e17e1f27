/*
 * Lets enum members carry a code string and a description through two attributes placed on their
 * fields, which the Enum extension methods read back by reflection, returning an empty string for
 * a member without the attribute.
 */
using System;
using System.Reflection;




namespace PELDERIX.POST.Utility
{
    /// <summary>
    /// code value attribute
    /// </summary>
    public class CodeValueAttribute : Attribute
    {
        /// <summary>
        /// CodeValue
        /// </summary>
        public string CodeValue { get; protected set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="value">value</param>
        public CodeValueAttribute(string value)
        {
            CodeValue = value;
        }
    }



    /// <summary>
    /// CodeName Attribute
    /// </summary>
    public class CodeDescAttribute : Attribute
    {
        /// <summary>
        /// CodeDesc
        /// </summary>
        public string CodeDesc { get; protected set; }

        public CodeDescAttribute(string value)
        {
            CodeDesc = value;
        }
    }


    /// <summary>
    /// enumerate extender class
    /// </summary>
    public static class EnumExtend
    {
        /// <summary>
        /// get enumerate element value
        /// </summary>
        /// <param name="value">enumerate element object</param>
        /// <returns>value result</returns>
        public static string GetCodeValue(this Enum value)
        {
            var valueType = value.GetType();
            // Reflection finds the member by its ToString name, so value must be one defined
            // member; a combined or undefined value has no field of that name and GetField returns
            // null.
            var valueInfo = valueType.GetField(value.ToString());
            var valueAttribute = valueInfo
                .GetCustomAttributes(typeof(CodeValueAttribute), false) as CodeValueAttribute[];

            // Neither attribute class allows multiple use, so the array holds zero or one entry;
            // zero gives an empty string, not null.
            return (valueAttribute == null || valueAttribute.Length <= 0)
                ? string.Empty : valueAttribute[0].CodeValue;
        }

        public static string GetCodeDesc(this Enum value)
        {
            var valueType = value.GetType();
            // Same lookup as GetCodeValue, reading CodeDescAttribute instead.
            var valueInfo = valueType.GetField(value.ToString());
            var valueAttribute = valueInfo
                .GetCustomAttributes(typeof(CodeDescAttribute), false) as CodeDescAttribute[];

            return (valueAttribute == null || valueAttribute.Length <= 0)
                ? string.Empty : valueAttribute[0].CodeDesc;
        }

    }


}
