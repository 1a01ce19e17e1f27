/*
 * Validates identity numbers by pattern and check digit. The personal and resident-certificate
 * checks turn the leading letter into a two-digit code, its position in Mvalue plus 10. They build
 * a digit string from that code and the remaining characters, take a weighted sum with weights
 * 1,9,8,7,6,5,4,3,2,1, and compare the last character with the digit that brings the sum to a
 * multiple of 10. The company check uses its own weights with digit sums, and IsIdentifyNo picks
 * the checks to apply from IdentifyType.
 */
using System;
using System.Text.RegularExpressions;

namespace PELDERIX.POST.Utility.Regular
{
    public class IdentifyNo
    {
        /// <summary>
        /// 判斷所有身份證格式：國籍別字碼抓 A ~ Z = 10 ~ 35，後面數字對照為0~9共四十組，1開頭為男性帶入2，2開頭為女性帶入1
        /// 各位數分別乘以：1   9   8   7   6   5   4   3   2   1
        /// </summary>
        public static bool IsIDNo(string ID)
        {
            int count = 0;
            string A1;
            string Mvalue = "ABCDEFGHJKLMNPQRSTUVXYWZIO";
            string[] Nvalue = new string[] { "1", "9", "8", "7", "6", "5", "4", "3", "2", "1" };
            Match idMatch;
            int Mod;
            // Upper-casing before matching lets the Mvalue lookups find lower-case letters too; a
            // null ID throws NullReferenceException here.
            ID = ID.ToUpper();
            // The pattern fixes the length at 10: one letter, then 1, 2, 8 or 9, then eight digits
            // whose last one is the check digit.
            if ((idMatch = Regex.Match(ID, @"^[a-zA-Z](1|2|8|9)(?<num>\d{8})$")).Success)
            {
                // Every letter A to Z appears once in Mvalue, so the code runs from 10 to 35; A,
                // for example, gives 10. A1 is 11 digits long, and the loop uses only its first
                // 10, which leaves out the check digit.
                A1 = (Mvalue.IndexOf(ID[0]) + 10).ToString() + ID[1].ToString() + idMatch.Groups["num"].ToString();
                for (int i = 0; i < Nvalue.Length; i++) count = count + int.Parse(A1[i].ToString()) * int.Parse(Nvalue[i]);
                // The check digit must be 10 minus Mod, or 0 when Mod is 0. A weighted sum of 121
                // gives Mod 1 and needs a final 9; with Mod 0 any digit other than 0 fails,
                // because the expected text becomes "10".
                Mod = count % 10;
                if (ID[9].ToString() == "0" && Mod == 0) return true;
                else if (ID[9].ToString() != Convert.ToString(10 - Mod)) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判斷舊式(2碼)及新式(9碼)的外僑格式
        /// </summary>
        public static bool IsForeignerID(string ID)
        {
            string[] Nvalue = new string[] { "1", "9", "8", "7", "6", "5", "4", "3", "2", "1" };
            string Mvalue = "ABCDEFGHJKLMNPQRSTUVXYWZIO";
            string A1;
            int count = 0;
            Match idMatch;
            ID = ID.ToUpper();
            if ((idMatch = Regex.Match(ID, @"^[a-zA-Z]{1}[a-dA-D]{1}(?<num>\d{8})$")).Success)
            {
                A1 = (Mvalue.IndexOf(ID[0]) + 10).ToString();  //取國籍字碼ID
                // The second letter, limited to A-D, contributes only the last digit of its code:
                // B gives 11, kept as 1.
                A1 += ((Mvalue.IndexOf(ID[1]) + 10) % 10).ToString();
                A1 += idMatch.Groups["num"].ToString();
                // * and % share precedence and bind left to right, so each product is reduced mod
                // 10 before summing; 8 times 9 adds 2, not 72.
                for (int i = 0; i < Nvalue.Length; i++) count = count + int.Parse(A1[i].ToString()) * int.Parse(Nvalue[i]) % 10;
                int Mod = count % 10;
                if (ID[9].ToString() == "0" && Mod == 0) return true;
                else if (ID[9].ToString() != Convert.ToString(10 - Mod)) return false;
                return true;
            }
            else if ((Regex.Match(ID, @"^\d{8}([a-zA-Z]{2})$")).Success) //判斷是否符合西元出生年月日+二位英文，並檢查出生年月日是否正確
            {
                DateTime d;
                // The older form has no check digit: eight digits followed by two letters pass
                // when the digits form a real yyyyMMdd Gregorian date.
                return DateTime.TryParseExact(ID.Substring(0, 8), "yyyyMMdd", System.Globalization.DateTimeFormatInfo.InvariantInfo, System.Globalization.DateTimeStyles.None, out d);
            }
            return false;
        }

        /// <summary>
        /// 判斷新式(9碼)的外僑格式
        /// </summary>
        public static bool IsForeignerIDNo(string ID)
        {
            // Same rule as the first branch of IsForeignerID, without the older
            // digits-plus-letters form.
            string[] Nvalue = new string[] { "1", "9", "8", "7", "6", "5", "4", "3", "2", "1" };
            string Mvalue = "ABCDEFGHJKLMNPQRSTUVXYWZIO";
            string A1;
            int count = 0;
            Match idMatch;
            ID = ID.ToUpper();
            if ((idMatch = Regex.Match(ID, @"^[a-zA-Z]{1}[a-dA-D]{1}(?<num>\d{8})$")).Success)
            {
                A1 = (Mvalue.IndexOf(ID[0]) + 10).ToString();  //取國籍字碼ID
                A1 += ((Mvalue.IndexOf(ID[1]) + 10) % 10).ToString();
                A1 += idMatch.Groups["num"].ToString();
                for (int i = 0; i < Nvalue.Length; i++) count = count + int.Parse(A1[i].ToString()) * int.Parse(Nvalue[i]) % 10;
                int Mod = count % 10;
                if (ID[9].ToString() == "0" && Mod == 0) return true;
                else if (ID[9].ToString() != Convert.ToString(10 - Mod)) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判斷是否統一企編號(第7位是7可以歸零)
        /// </summary>
        private static bool IsCompanyID(string ID)
        {
            // Weights for the eight digits; each product is at most 36, so adding its tens and
            // units digits gives its digit sum.
            string[] Nvalue = new string[] { "1", "2", "1", "2", "1", "2", "4", "1" };
            int count = 0;
            int myidzero = 0;
            Match idMatch;
            if ((idMatch = Regex.Match(ID, @"^\d{8}$")).Success)
            {
                for (int i = 0; i < Nvalue.Length; i++)
                {
                    int inputidnum = int.Parse(ID.Substring(i, 1)) * int.Parse(Nvalue[i]);
                    count = count + (inputidnum / 10) + (inputidnum % 10);
                    // At index 6, a 7 times weight 4 gives 28, and its digit sum of 10 is kept in
                    // myidzero for the fallback below.
                    if (i == 6 && ID[i].ToString() == "7") myidzero = (inputidnum / 10) + (inputidnum % 10);
                }
                if (count % 10 == 0) return true;
                else
                {
                    //統編有乘積為百萬時，第7位碼數可以為0或7時 都成立
                    if (ID[6].ToString() == "7")
                    {
                        // The fallback counts that 10 as 1 (subtract 10, add 1), so with a 7 in
                        // the seventh place a full sum ending in 9 also passes; 39 becomes 30.
                        count = count - myidzero + (myidzero / 10);
                        return (count % 10 == 0);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 判斷是否為身份證字號、統編、外劵證號
        /// </summary>
        public static bool IsIdentifyNo(IdentifyType AttributeIdentifyType, string ID)
        {
            // Enum values not listed in the switch return false.
            var pass = false;
            switch (AttributeIdentifyType)
            {
                case IdentifyType.JuristicPerson:
                    pass = IsCompanyID(ID);
                    break;
                case IdentifyType.NaturalPerson:
                    // NaturalPerson accepts both the personal and the foreign-resident forms,
                    // while NaturalPersonNonF accepts only IsIDNo.
                    if (IsIDNo(ID) || IsForeignerID(ID))
                        pass = true;
                    break;
                case IdentifyType.NaturalPersonNonF:
                    pass = IsIDNo(ID);
                    break;
                case IdentifyType.Foreigner:
                    pass = IsForeignerID(ID);
                    break;
                case IdentifyType.All:
                    // All is the only type that also accepts company numbers.
                    if (IsIDNo(ID) || IsForeignerID(ID) || IsCompanyID(ID))
                        pass = true;
                    break;
            }
            return pass;
        }

        /// <summary>
        /// 判斷是否為身份證字號、統編或外僑證
        /// </summary>
        public static bool IsIdentifyNo(string ID)
        {
            // Equivalent to IsIdentifyNo with IdentifyType.All.
            return IsIdentifyNo(IdentifyType.All, ID);
        }

        /// <summary>
        /// 識別證類型，例如範圍中沒有一般編號的統一企編、外國人等等
        /// 外國人包含：舊式(2碼)新式(9碼)的外僑格式，有驗證碼
        /// </summary>
        public enum IdentifyType
        {
            /// <summary>
            /// 自然人身份證(無F開頭可用於查詢)
            /// </summary>
            NaturalPersonNonF,
            /// <summary>
            /// 自然人身份證
            /// </summary>
            NaturalPerson,
            /// <summary>
            /// 法人統編(含乘積為百萬時，第7位為0或7都符合格式)
            /// </summary>
            JuristicPerson,
            /// <summary>
            /// 外國人(舊式(2碼)新式(9碼)的外僑格式，有驗證碼)
            /// </summary>
            Foreigner,
            /// <summary>
            /// 可以因個人因素特別設定
            /// </summary>
            All
        }
    }
}
