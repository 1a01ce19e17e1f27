/*
 * Converts between Gregorian date strings and Taiwan-calendar strings and validates date text.
 * Gregorian text is parsed against fixed invariant layouts. Taiwan-calendar text is first reshaped
 * from bare digit runs into dash-separated form, then parsed with a zh-tw culture whose calendar
 * is TaiwanCalendar, where year numbers are 1911 less than Gregorian ones. The string-returning
 * overloads reuse the out-parameter parsers and return an empty string when parsing fails.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PELDERIX.POST.Utility.Regular
{
    /// <summary>
    /// 轉換日期格式
    /// </summary>
    public static class Date
    {
        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static bool ValidateEDateTime(string EDate, out DateTime dteResult)
        {
            // Only the three exact layouts pass: the month may have one or two digits but the day
            // must have two, so a one-digit day is rejected; failure leaves MinValue.
            dteResult = DateTime.MinValue;
            //顯示與資料庫交換格式有所不同請用DateTime.MinValue，在iIS上Window2003用DateTime.MinValue會有【檔案不了解特殊格式(0x80041F02)】的錯誤
            string[] accFormat = new string[] { "yyyy/M/dd", "yyyy-M-dd", "yyyyMMdd" };
            return DateTime.TryParseExact(EDate, accFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dteResult);
        }

        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static bool ConvertEDateTime(string EDate, out DateTime dteResult)
        {
            dteResult = DateTime.MinValue;
            //顯示與資料庫交換格式有所不同請用DateTime.MinValue，在iIS上Window2003用DateTime.MinValue會有【檔案不了解特殊格式(0x80041F02)】的錯誤
            string[] accFormat = new string[] { "yyyy/M/dd", "yyyy-M-dd", "yyyyMMdd" };
            return DateTime.TryParseExact(EDate, accFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dteResult);
        }
        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static string ConvertEDateTime(string EDate, string CDateFormat)
        {
            DateTime dteResult;
            string returnValue = string.Empty;
            if (ConvertEDateTime(EDate, out dteResult))
            {
                // Formatting through this culture makes year patterns print the Taiwan-calendar
                // year, 1911 less than the Gregorian one; unparseable input returns an empty
                // string.
                CultureInfo cul = new CultureInfo("zh-tw");
                cul.DateTimeFormat.Calendar = new TaiwanCalendar();
                returnValue = dteResult.ToString(CDateFormat, cul);
            }
            return returnValue;
        }
        /// <summary>
        /// 判斷是西元阿拉伯數字轉換成西元格式
        /// </summary>
        public static string ConvertEDateTime(DateTime EDate, string CDateFormat)
        {
            // Same culture setup as the string overload, applied to an already parsed DateTime.
            CultureInfo cul = new CultureInfo("zh-tw");
            cul.DateTimeFormat.Calendar = new TaiwanCalendar();
            return EDate.ToString(CDateFormat, cul);
        }
        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static string ConvertCDateTime(DateTime CDate, string DataFormat)
        {
            // This formats the Gregorian value with the invariant culture, without the
            // Taiwan-calendar year offset.
            return CDate.ToString(DataFormat, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static bool ConvertCDateTime(string CDate, out DateTime dteResult)
        {
            // Bare digit runs are split into fields before parsing. 6 or 7 digits become
            // year-month-day with a 2- or 3-digit year (7 digits split 3-2-2), 10 or 11 digits add
            // hour and minute, and 12 or 13 add seconds; any other text is parsed as it stands.
            dteResult = DateTime.MinValue;
            //判斷是YYYYMM或YYYYMMDD格式需另外處理系統才抓的出正確數字
            if (Regex.IsMatch(CDate, @"^\d{6,7}$"))
                CDate = Regex.Replace(CDate, @"^(\d{2,3})(\d{2})(\d{2})$", @"$1-$2-$3");
            else if (Regex.IsMatch(CDate, @"^\d{10,11}$"))
                CDate = Regex.Replace(CDate, @"^(\d{2,3})(\d{2})(\d{2})(\d{2})(\d{2})$", @"$1-$2-$3 $4:$5");
            else if (Regex.IsMatch(CDate, @"^\d{12,13}$"))
                CDate = Regex.Replace(CDate, @"^(\d{2,3})(\d{2})(\d{2})(\d{2})(\d{2})(\d{2})$", @"$1-$2-$3 $4:$5:$6");

            CultureInfo cul = new CultureInfo("zh-tw");
            cul.DateTimeFormat.Calendar = new TaiwanCalendar();
            // Exact parsing with the Taiwan calendar reads the year field as a Taiwan-calendar
            // year and yields the matching Gregorian DateTime; times are read in 24-hour HH form.
            return DateTime.TryParseExact(CDate, new string[] { "yyy/M/d", "yyy-M-d", "yyy-M-d HH:mm", "yyy-M-d HH:mm:ss" }, cul, DateTimeStyles.None, out dteResult);
        }

        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static bool ConvertCDateTime(string CDate, out Nullable<DateTime> dteResult)
        {
            // null, rather than MinValue, signals failure.
            dteResult = null;
            DateTime dd;
            if (ConvertCDateTime(CDate, out dd))
            {
                dteResult = dd;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 轉換西元年月
        /// </summary>
        public static string ConvertCDateTime(string CDate, string EDateFormat)
        {
            DateTime dteResult;
            string returnValue = string.Empty;
            if (ConvertCDateTime(CDate, out dteResult))
            {
                // Formatted with the current culture's settings, since no provider is passed.
                returnValue = dteResult.ToString(EDateFormat);
            }
            return returnValue;
        }
        /// <summary>
        /// 判斷是否為西元格式日期
        /// </summary>
        public static bool ValidateDateTime(string eDate)
        {
            DateTime d;
            // DateTime.TryParse uses the current culture and accepts many layouts; on failure the
            // out value is MinValue, which BaseValidator relies on.
            return DateTime.TryParse(eDate, out d);
        }
        /// <summary>
        /// 判斷是否為西元格式日期
        /// </summary>
        public static bool ValidateDateTime(string eDate, out DateTime dt)
        {
            return DateTime.TryParse(eDate, out dt);
        }
    }
}
