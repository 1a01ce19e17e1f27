using System;
using System.Text.RegularExpressions;

namespace PELDERIX.POST.Utility.Regular
{
    /// <summary>
    /// 提供字串驗証
    /// </summary>
    public static class Txt
    {
        /// <summary> E-mial格式 </summary>
        private const string MatchEmailPattern = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$";

        /// <summary>
        /// E-Mail格式驗証
        /// </summary>
        /// <param name="email">Email</param>
        /// <returns>是否E-Mail格式</returns>
        public static Boolean IsEmail(String email)
        {
            if (email != null)
                return Regex.IsMatch(email.ToUpper(), Txt.MatchEmailPattern);

            return false;
        }

        /// <summary>
        /// 判斷是否為數字
        /// </summary>
        /// <param name="str">傳入值</param>
        /// <returns>是否為數字</returns>
        public static int IsNumber(string str)
        {
            return Txt.IsNumber(str, 0, 0);
        }

        /// <summary>
        /// 判斷是否為數字
        /// </summary>
        /// <param name="str">欲判斷數位</param>
        /// <param name="MinLen">最小長度</param>
        /// <param name="MaxLen">最大長度</param>
        /// <returns>
        /// 0: 空(null, empty, space..)
        /// 1: 符合
        /// -1:不符合</returns>
        public static int IsNumber(string str, int MinLen, int MaxLen)
        {
            // Null or empty returns 0 before any length rule applies. A space-only string is not
            // empty, so it falls through and returns -1.
            if (string.IsNullOrEmpty(str))
                return 0;

            // Zero means no limit. With only MaxLen set, 1 to MaxLen digits are allowed. With only
            // MinLen set, exactly MinLen digits are required: MinLen 4 accepts "1234" but not
            // "12345".
            if (MinLen == 0 && MaxLen == 0)
                return Regex.IsMatch(str, @"^[0-9]*$") ? 1 : -1;
            else if (MinLen == 0 && MaxLen > 0)
                return Regex.IsMatch(str, @"^\d{1," + MaxLen.ToString() + "}$") ? 1 : -1;
            else if (MinLen > 0 && MaxLen == 0)
                return Regex.IsMatch(str, @"^\d{" + MinLen.ToString() + "}$") ? 1 : -1;
            else
                return Regex.IsMatch(str, @"^\d{" + MinLen.ToString() + "," + MaxLen.ToString() + "}$") ? 1 : -1;
        }

        /// <summary>
        /// 判斷是否為小數
        /// </summary>
        /// <param name="str">欲判斷數位</param>
        /// <param name="intLen">整數最大長度</param>
        /// <param name="decLen">小數最大長度</param>
        /// <returns>是否符合</returns>
        public static bool IsDecimal(string str, int intLen = 0, int decLen = 0)
        {
            // With both limits zero, any input double.TryParse accepts passes, including sign and
            // exponent. With decLen set and intLen zero, the integer part is unbounded. With
            // intLen 3 and decLen 2, "123.45" passes while "1234" and "1.234" fail.
            if (intLen == 0 && decLen == 0)
            {
                double num;
                return double.TryParse(str, out num);
            }
            else if (decLen > 0)
                return Regex.IsMatch(str, @"^\d{1," + (intLen > 0 ? intLen.ToString() : "") + @"}(\.\d{1," + decLen.ToString() + @"})?$");
            else
                return Regex.IsMatch(str, @"^\d{1," + intLen.ToString() + @"}$");
        }

        /// <summary>
        /// 判斷是否為金額
        /// </summary>
        /// <param name="str">欲判斷數位</param>
        /// <param name="intLen">整數最大長度</param>
        /// <param name="DecimalLen">小數最大長度</param>
        /// <returns>
        /// 0: 空(null, empty, space..)
        /// 1: 符合
        /// -1:不符合</returns>
        public static int IsAmount(string str, int intLen, int DecimalLen)
        {
            if (string.IsNullOrEmpty(str))
                return 0;

            // Both lengths must be positive. With (5, 2), "12345.67" and "12" pass and "12.345"
            // fails.
            return Regex.IsMatch(str, @"^\d{1," + intLen.ToString() + @"}(\.[0-9]{1," + DecimalLen.ToString() + @"})?$") ? 1 : -1;
        }

        /// <summary>
        /// 判斷是否為英數
        /// </summary>
        /// <param name="str">欲判斷字串</param>
        /// <returns>
        /// 0: 空(null, empty, space..)
        /// 1: 符合
        /// -1:不符合</returns>
        public static int IsAlphaNumeric(string str)
        {
            if (string.IsNullOrEmpty(str))
                return 0;

            return Regex.IsMatch(str, @"^[a-zA-Z0-9]+$") ? 1 : -1;
        }

    }
}
