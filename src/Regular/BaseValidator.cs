/*
 * Validates web form input through a fluent, accumulating chain. A caller selects one or two
 * controls with a SetControl overload, then chains checks that read the selected values. On
 * failure a check appends a message line to _errMsg and adds the failing control to errList. Later
 * checks skip any control already in errList and, for most rules, empty values, so blank input is
 * left to IsRequired. Values come from TextBox and Label Text, or from SetOtherControl in a
 * subclass.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace PELDERIX.POST.Utility.Regular
{
    /// <summary>
    /// T is the type every chain method returns; (T)(object)this throws InvalidCastException unless
    /// the instance is a T.
    /// </summary>
    public class BaseValidator<T>
    {
        /// <summary>
        /// The relation control 1's value must have to control 2's value; CompareMsg turns each
        /// member into a sign test on a comparison result.
        /// </summary>
        public enum CompareAttribute
        {
            Greater,
            GreaterOrEqual,
            Equal,
            LessOrEqual,
            Less
        }
        /// <summary>
        /// 分割日期的符號
        /// </summary>
        private string _dateSymbol = "@-/";
        /// <summary>
        /// 取得驗證錯誤訊息
        /// </summary>
        private StringBuilder _errMsg = new StringBuilder();
        /// <summary>
        /// 取得驗證確認訊息，用法與_errMsg相同，但可透過GetConfirmMsg取得
        /// </summary>
        private StringBuilder _confirmMsg = new StringBuilder();
        /// <summary>
        /// 取得是否有驗證訊息
        /// </summary>
        public string GetMsg
        {
            get
            {
                return _errMsg.ToString();
            }
        }
        /// <summary>
        /// 取得確認訊息，可用於要求使用者是否取消
        /// </summary>
        public string GetConfirmMsg
        {
            get { return _confirmMsg.ToString(); }
        }

        /// <summary>
        /// Set by the caller; while it is true, IsValidate reports false even when there are no
        /// error messages.
        /// </summary>
        public bool ConfirmToNot { get; set; }
        /// <summary>
        /// 取得是否經過驗證
        /// </summary>
        public bool IsValidate
        {
            get
            {
                // Confirmation messages alone never make this false; only error lines or
                // ConfirmToNot do.
                return (_errMsg.Length == 0 && !this.ConfirmToNot);
            }
        }

        /// <summary>
        /// 錯誤控制項1
        /// </summary>
        public object OccControl1 { get; private set; }

        /// <summary>
        /// 錯誤控制項2
        /// </summary>
        public object OccControl2 { get; private set; }

        /// <summary>
        /// Title of control 1. It is also the only title when SetControl(obj1, obj2, title) sets
        /// two controls; OccTitle2 then stays empty, which makes CompareMsg use its start/end
        /// wording.
        /// </summary>
        public string OccTitle { get; private set; }
        public string OccTitle2 { get; private set; }
        /// <summary>
        /// SetControl1的控制項對應的數值
        /// </summary>
        public string OccValue1 { get; private set; }
        /// <summary>
        /// SetControl2的控制項對應的數值
        /// </summary>
        public string OccValue2 { get; private set; }
        /// <summary>
        /// 有錯誤的控制項，不會繼續驗證
        /// </summary>
        protected List<Object> errList = new List<Object>();

        public BaseValidator()
        {

        }

        /// <summary>
        /// 驗證器的建構子
        /// </summary>
        /// <param name="dateSymbol">設定日期的的分隔符號，預設為@-/。設定日期的有兩種方式：1.使用者自行輸入時，系統會判斷是否有符合分割符號/-，例如民國90年100pp、或西元1993/12/31 2.使用SetControl時，TextBox有附帶DateFomat，此時會自動影該符號處理日期的分割，例如我們要求使用者輸入月份 TextBox的值現在是100，此時如果我們是使用DropDownList，則DateFormat的值應該改為"day|month"這樣傳回的格式就不會有"/"、"-"符號了，驗證器也可以直接判斷這個值直接轉換成yyy/MM格式了。</param>
        public BaseValidator(string dateSymbol)
        {
            // A null or empty argument keeps the default @-/ separators.
            if (!string.IsNullOrEmpty(dateSymbol)) this._dateSymbol = dateSymbol;
        }

        /// <summary>
        /// 比較兩個物件【CompareAttribute.GreaterOrEqual：大於等於｜CompareAttribute.Greater：大於】，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        /// <param name="ca">比較類型</param>
        public virtual T Compare(CompareAttribute ca, bool ignoreCase = true, string msgFormat = "")
        {
            // The comparison runs only when neither control has already failed and both values are
            // non-empty; an empty side is left to IsRequired.
            if (!errList.Contains(OccControl1) && !errList.Contains(OccControl2))
            {
                if (!string.IsNullOrEmpty(OccValue1) && !string.IsNullOrEmpty(OccValue2))
                {
                    // string.Compare with a bool follows the current culture's text ordering, not
                    // numeric order: "10" against "9" gives a negative result because '1' sorts
                    // before '9', so numbers belong in DecimalCompare.
                    int compareResult = string.Compare(OccValue1, OccValue2, ignoreCase);
                    //因爲兩個字串在比較時比較的是兩個字的左到右的位置是否相同，
                    //所以01比1小，但1中與1東會和預期的相反是因為0<中 但0 > 東，所以只能轉換成ASC來比較。
                    CompareMsg(ca, compareResult, msgFormat);
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 比較兩個數字物件
        /// </summary>
        public virtual T DecimalCompare(CompareAttribute ca, bool ignoreCase = true, string msgFormat = "")
        {
            if (!errList.Contains(OccControl1) && !errList.Contains(OccControl2))
            {
                if (!string.IsNullOrEmpty(OccValue1) && !string.IsNullOrEmpty(OccValue2))
                {
                    decimal value1, value2 = 0;

                    // If either value is not a decimal, no message is added; the format error is
                    // left to IsDecimal or NumberRange.
                    if (decimal.TryParse(OccValue1, out value1) && decimal.TryParse(OccValue2, out value2))
                    {
                        // decimal.Compare gives numeric order, so 10 compared with 9 is positive,
                        // unlike Compare.
                        int compareResult = decimal.Compare(value1, value2);
                        CompareMsg(ca, compareResult, msgFormat);
                    }
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 比較兩個日期物件
        /// </summary>
        public virtual T DateCompare(CompareAttribute ca, string msgFormat = "")
        {
            if (!errList.Contains(OccControl1) && !errList.Contains(OccControl2))
            {
                // DateTime.TryParse leaves MinValue in the out value when parsing fails. The
                // MinValue tests below therefore mean "unparsed", and an unparseable or empty side
                // skips the comparison without a message.
                Date.ValidateDateTime(OccValue1, out DateTime c1);
                Date.ValidateDateTime(OccValue2, out DateTime c2);
                if (c1 != DateTime.MinValue && c2 != DateTime.MinValue)
                {
                    CompareMsg(ca, c1.CompareTo(c2), msgFormat);
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 兩個物件必須同時存在，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T IsCoexist(string msgFormat = "")
        {
            //空值交給IsRequired來驗證
            if (OccControl1 != null && OccControl2!=null && !errList.Contains(OccControl1) && !errList.Contains(OccControl2))
            {
                //因為不是驗證兩個必須相等所以用XOR比較它的值不相等
                if (string.IsNullOrEmpty(OccValue1) ^ string.IsNullOrEmpty(OccValue2))
                {
                    // Only exactly one empty side fails (XOR); both filled or both empty pass. No
                    // control is passed, so neither is added to errList and later checks still run
                    // on them.
                    AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat)?"{0}及{1}必須同時存在":msgFormat, OccTitle, OccTitle2));
                }
            }

            return (T)(object)this;
        }

        /// <summary>
        /// 比較兩個民國年月物件【CompareAttribute.Greater以外者請使用Compare】，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        /// <param name="ca">比較類型</param>
        public virtual T YYYMMCompare(CompareAttribute ca, string msgFormat = "")
        {
            // Both values get a day appended by YYYMMToDate and are then parsed as in DateCompare;
            // an unparseable month skips the comparison.
            if (!errList.Contains(OccControl1) && !errList.Contains(OccControl2))
            {
                string d1 = YYYMMToDate(OccValue1);
                string d2 = YYYMMToDate(OccValue2);
                Date.ValidateDateTime(d1, out DateTime c1);
                Date.ValidateDateTime(d2, out DateTime c2);
                if (c1 != DateTime.MinValue && c2 != DateTime.MinValue)
                {
                    CompareMsg(ca, c1.CompareTo(c2), msgFormat);
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 設定日期檢查【必填的日期如果沒填也會驗證：支援的日期格式：西元yyyy/MM/dd, 民國yyy/MM/dd】，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T IsDate(string msgFormat = "")
        {
            bool isDate = false;
            // Empty, missing or already-failed controls count as valid here, so an empty optional
            // date passes.
            if (!ChkInErrLstOrValueIsEmpty())
            {
                // Parsed by DateTime.TryParse under the current culture, so which layouts pass
                // depends on that culture.
                isDate = Date.ValidateDateTime(GetCurrValue());
            }
            else
            {
                isDate = true;
            }

            if (!isDate) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}輸入錯誤，日期格式錯誤" : msgFormat, GetCurrTitle()), GetCurrCrl());
            return (T)(object)this;
        }

        /// <summary>
        /// 設定民國年月檢查【必填的年月如果沒填也會驗證：支援的年月格式：民國yyy/MM】，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T IsCYYYMM(string msgFormat = "")
        {
            bool isCYYYMM = false;
            if (!ChkInErrLstOrValueIsEmpty())
            {
                // yyy/MM becomes yyy/MM/01 before the date test, so only the year and month decide
                // the result.
                string edate = YYYMMToDate(GetCurrValue());
                isCYYYMM = Date.ValidateDateTime(edate);
            }
            else
            {
                isCYYYMM = true;
            }

            if (!isCYYYMM) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}輸入錯誤，年月格式錯誤" : msgFormat, GetCurrTitle()), GetCurrCrl());
            return (T)(object)this;
        }

        /// <summary>
        /// 檢查是否為小數【整數部分不得超過Integer.MaxValue(2147483647)，小數部分不得超過Long.MaxValue(-9223372036854775808)】，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        /// <param name="intLen">整數部分的位數限制</param>
        /// <param name="decLen">小數部分的位數限制</param>
        public virtual T IsDecimal(int intLen = 0, int decLen = 0, string msgFormat = "")
        {
            if (!ChkInErrLstOrValueIsEmpty())
            {
                if (!Txt.IsDecimal(GetCurrValue(), intLen, decLen)) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}輸入格式錯誤" : msgFormat, GetCurrTitle()), GetCurrCrl());
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 檢查數字大小區間[含-1,-1代表無限]，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T NumberRange(decimal minValue, decimal maxValue, string msgFormat = "")
        {
            if (!ChkInErrLstOrValueIsEmpty())
            {
                decimal inputValue;
                // Text that decimal.TryParse rejects gets the must-be-a-number message instead of
                // a range message.
                if (decimal.TryParse(GetCurrValue(), out inputValue))
                {
                    // -1 marks a missing bound. With min -1 and max 100, 100 fails and 99.5 passes
                    // (strictly below). With min 0 and max -1, 0 fails (strictly above). With both
                    // bounds set the test is inclusive, so 0 and 100 pass for 0..100. With both at
                    // -1 only numeric parsing is checked, and -1 itself cannot serve as a real
                    // bound.
                    if (minValue == -1 && maxValue != -1)
                    {
                        if (inputValue >= maxValue)
                            AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須小於{1}" : msgFormat, GetCurrTitle(), maxValue.ToString("#0.##")), GetCurrCrl());
                    }
                    else if (minValue != -1 && maxValue == -1)
                    {
                        if (inputValue <= minValue)
                            AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須大於{1}" : msgFormat, GetCurrTitle(), minValue.ToString("#0.##")), GetCurrCrl());
                    }
                    else if (minValue != -1 && maxValue != -1)
                    {
                        if (inputValue < minValue || inputValue > maxValue)
                            AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須介於{1}~{2}之間" : msgFormat, GetCurrTitle(), minValue.ToString("#0.##"), maxValue.ToString("#,##0.##")), GetCurrCrl());
                    }
                }
                else
                {
                    AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須是數字" : msgFormat, GetCurrTitle()), GetCurrCrl());
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 檢查整數範圍
        /// </summary>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        public virtual T IntegerRange(int minValue, int maxValue, string msgFormat = "")
        {
            if (!ChkInErrLstOrValueIsEmpty())
            {
                int inputValue;
                // Int32.TryParse rejects fractions such as 3.5 and values outside the int range,
                // both giving the must-be-an-integer message.
                if (!Int32.TryParse(GetCurrValue(), out inputValue))
                {
                    AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須是整數" : msgFormat, GetCurrTitle()), GetCurrCrl());
                }
                else if (inputValue < minValue || inputValue > maxValue)
                {
                    // Both ends are inclusive: for 1..12, 1 and 12 pass and 13 fails.
                    AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}必須在{1}～{2}之間" : msgFormat, GetCurrTitle(), minValue, maxValue), GetCurrCrl());
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 長度驗證
        /// 欄位可空檢查 minLen=0 && maxLen=999
        /// 必須為指定長度 minLen=maxLen
        /// 超過指定長度 maxLen
        /// 不得低於指定長度 minLen，maxLen=0
        /// 指定區間 minLen,maxLen
        /// </summary>
        public virtual T LenRange(int minLen, int maxLen, string msgFormat = "")
        {
            if (!ChkInErrLstOrValueIsEmpty())
            {
                // Length counts UTF-16 characters; empty values never reach here.
                int inputLen = GetCurrValue().Length;

                // Branch order matters: (0, 10) checks only the upper limit, (3, 0) only the lower
                // one, (5, 5) an exact length, and any other pair such as (2, 8) an inclusive
                // range, where length 9 fails. (0, 0) lands in the exact-length branch and so
                // checks nothing, since empty values are skipped.
                if (minLen == 0 && maxLen > 0)
                {
                    if (inputLen > maxLen) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}長度不可大於{1}" : msgFormat, GetCurrTitle(), maxLen), GetCurrCrl());
                }
                else if (minLen > 0 && maxLen == 0)
                {
                    if (inputLen < minLen) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}長度不可小於{1}" : msgFormat, GetCurrTitle(), minLen), GetCurrCrl());
                }
                else if (minLen == maxLen)
                {
                    if (inputLen != maxLen) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}長度必須為{1}位數" : msgFormat, GetCurrTitle(), maxLen), GetCurrCrl());
                }
                else
                {
                    if (inputLen < minLen || inputLen > maxLen) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}長度必須在{1}～{2}之間" : msgFormat, GetCurrTitle(), minLen, maxLen), GetCurrCrl());
                }
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 檢查Email格式是否正確，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T IsEmail(string msgFormat = "")
        {
            if (!ChkInErrLstOrValueIsEmpty())
            {
                bool isEmail;
                //大小寫混合，符合 name@domain.com或name.k12.city.state.us
                string strReg = @"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$";
                // The value is upper-cased so the upper-case-only pattern also accepts lower-case
                // input; the final domain label must be 2 to 4 letters, so a 4-letter ending
                // passes and a 6-letter one fails.
                isEmail = Regex.IsMatch(GetCurrValue().ToUpper(), strReg);
                if (!isEmail) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}欄位EMail格式錯誤" : msgFormat, GetCurrTitle()), GetCurrCrl());
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 檢查是否為空白字串，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public virtual T IsRequired(string msgFormat = "")
        {
            object currCrl = GetCurrCrl();
            // This rule does not use ChkInErrLstOrValueIsEmpty, because an empty value is exactly
            // what it reports; a null control or one that already failed is still skipped.
            if (currCrl != null && !errList.Contains(currCrl))
            {
                if (string.IsNullOrEmpty(GetCurrValue())) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? "{0}不得為空白" : msgFormat, GetCurrTitle()), GetCurrCrl());
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 必須選擇
        /// </summary>
        public virtual T IsRequiredSelected(string msgFormat = "")
        {
            // Only the default message differs; the check itself is IsRequired.
            if (string.IsNullOrEmpty(msgFormat)) msgFormat = "{0}必須選取";
            IsRequired(msgFormat);
            return (T)(object)this;
        }

        /// <summary>
        /// 新增自定義錯誤訊息
        /// </summary>
        /// <param name="msg"></param>
        public virtual void AddErrMsg(string msg, object control1 = null, object control2 = null)
        {
            // Messages always append, and only controls are deduplicated: calling again with a
            // listed control adds another line but no second list entry. A null control adds the
            // message only.
            _errMsg.AppendLine(msg);

            //避免重複加入相同的控制項
            if (control1 != null) if (!errList.Contains(control1)) errList.Add(control1);
            if (control2 != null) if (!errList.Contains(control2)) errList.Add(control2);
        }
        /// <summary>
        /// 新增自定義確認訊息
        /// </summary>
        public virtual void AddConfirmMsg(string msg)
        {
            // Confirmation lines never affect IsValidate; they are only read back through
            // GetConfirmMsg.
            _confirmMsg.AppendLine(msg);
        }

        /// <summary>
        /// 設定2個控制項，SetControl有複數個多載，任一個使用成功後請用繼續設定要比對的其他項目
        /// </summary>
        public T SetControl(object obj1, object obj2, string title)
        {
            // Clearing first keeps nothing from the previous pair; the selection returns to slot 1
            // and OccTitle2 stays empty.
            ResetControl();
            OccValue1 = GetControlValue(obj1);
            OccControl1 = obj1;
            OccValue2 = GetControlValue(obj2);
            OccControl2 = obj2;
            OccTitle = title;
            return (T)(object)this;
        }

        /// <summary>
        /// 設定1個控制項，SetControl有複數個多載，任一個使用成功後請用繼續設定要比對的其他項目
        /// </summary>
        public T SetControl(object obj, string title)
        {
            ResetControl();
            OccValue1 = GetControlValue(obj);
            OccControl1 = obj;
            OccTitle = title;
            _currObjNumber = "1";
            return (T)(object)this;
        }

        /// <summary>
        /// 設定要比較的控制項，使用成功後請用SetControl繼續設定要比對的其他項目
        /// </summary>
        public T SetControl2(object obj, string title = "")
        {
            // There is no reset, so slot 1 stays set for the comparison rules, while switching the
            // selection to slot 2 makes single-value rules such as IsRequired act on this control.
            OccValue2 = GetControlValue(obj);
            OccControl2 = obj;
            OccTitle2 = title;
            _currObjNumber = "2";
            return (T)(object)this;
        }

        /// <summary>
        /// 設定1個控制項【by ID】，SetControl有複數個多載，任一個使用成功後請用繼續設定要比對的其他項目
        /// </summary>
        public T SetControlById(string Id, string title, string value)
        {
            // The Id string itself is the object tracked in errList, and the value comes from the
            // caller instead of from a control.
            ResetControl();
            OccValue1 = value;
            OccControl1 = Id;
            OccTitle = title;
            return (T)(object)this;
        }

        /// <summary>
        /// 設定1個控制項並且執行錯誤事件，使用成功後請用繼續設定要比對的其他項目
        /// </summary>
        public T SetControl(Control container, string crlId, string title)
        {
            object currCrl = container.FindControl(crlId);
            if (currCrl != null) SetControl(currCrl, title);
            else
            {
                // A missing control is recorded under crlId and the current control is cleared,
                // so later checks are skipped rather than run on stale values.
                ResetControl();
                AddErrMsg(string.Format("找不到{0}控制項", title), crlId);
            }
            return (T)(object)this;
        }

        /// <summary>
        /// 設定要比較的控制項，使用成功後請用SetControl繼續設定要比對的項目
        /// </summary>
        public T SetControl2(Control container, string crlId, string title)
        {
            object currCrl = container.FindControl(crlId);
            // When the control is missing, the error carries no control and the current selection
            // is left as it was, so following single-value rules still act on the previously
            // selected slot.
            if (currCrl != null) SetControl2(currCrl, title);
            else AddErrMsg(string.Format("找不到{0}控制項", title));
            return (T)(object)this;
        }

        /// <summary>
        /// "1" or "2": selects the slot that GetCurrValue, GetCurrTitle and GetCurrCrl read.
        /// </summary>
        protected string _currObjNumber = "1";
        /// <summary>
        /// 取得目前的控制項[1/2]的值
        /// </summary>
        protected string GetCurrValue()
        {
            return (_currObjNumber.Equals("1") ? OccValue1 : OccValue2);
        }
        /// <summary>
        /// 取得目前的控制項[1/2]的標題
        /// </summary>
        protected string GetCurrTitle()
        {
            return (_currObjNumber.Equals("1") ? OccTitle : OccTitle2);
        }
        /// <summary>
        /// 取得目前的控制項[1/2]物件
        /// </summary>
        protected object GetCurrCrl()
        {
            return (_currObjNumber.Equals("1") ? OccControl1 : OccControl2);
        }
        /// <summary>
        /// 檢查目前的控制項是否已經在錯誤清單或者值為空，有一個符合則不驗證可繼續驗證其他的控制項
        /// </summary>
        protected bool ChkInErrLstOrValueIsEmpty()
        {
            string CurrValue = GetCurrValue();
            object CurrCrl = GetCurrCrl();

            if (CurrCrl == null || string.IsNullOrEmpty(CurrValue) || errList.Contains(CurrCrl)) return true;
            else return false;
        }
        /// <summary>
        /// 繼承與擴充BaseValidator後定義控制項的值，讀取自訂的控制項必須回傳其他自訂控制項的值，系統自身已知的控制項不須在這裡處理
        /// </summary>
        protected virtual string SetOtherControl(object obj)
        {
            // Default for unknown control types; the empty result makes every rule except
            // IsRequired skip the control.
            return string.Empty;
        }

        protected string GetControlValue(object obj)
        {
            string result;
            // Any object that is not a TextBox or Label, including a string Id or null, goes to
            // SetOtherControl.
            if (obj is TextBox)
                result = ((TextBox)obj).Text;
            else if (obj is Label)
                result = ((Label)obj).Text;
            else
                result = SetOtherControl(obj);
            return result;
        }
        /// <summary>
        /// 年月YYYMM轉成日期
        /// </summary>
        protected string YYYMMToDate(string ym)
        {
            // Regex.IsMatch with "/" or "-" is a plain contains-test: a value with / gets /01, one
            // with - gets -01, and anything else gets 01 appended directly, so yyyMM becomes
            // yyyMM01.
            if (Regex.IsMatch(ym, "/")) ym += "/01";
            else if (Regex.IsMatch(ym, "-")) ym += "-01";
            else ym += "01";
            return ym;
        }
        /// <summary>
        /// 重設目前的控制項[1/2]及相關設定值
        /// </summary>
        protected void ResetControl()
        {
            // Slot 1 is selected again along with the cleared values, so a chain continuing after
            // any reset targets control 1.
            OccValue1 = string.Empty;
            OccValue2 = string.Empty;
            OccControl1 = null;
            OccControl2 = null;
            OccTitle = string.Empty;
            OccTitle2 = string.Empty;
            _currObjNumber = "1";
        }
        /// <summary>
        /// 與比較相關的錯誤訊息
        /// </summary>
        /// <param name="ca">比較類型</param>
        /// <param name="res">比較結果</param>
        private void CompareMsg(CompareAttribute ca, int res, string msgFormat = "")
        {
            string id = string.Empty;
            // res is the sign of value 1 compared with value 2, and each case sets a message only
            // when its relation fails: with equal values (res 0) Greater fails but GreaterOrEqual
            // passes.
            switch (ca)
            {
                case CompareAttribute.Greater:
                    // Without a second title, the default message names the single OccTitle twice,
                    // as start and end, which matches SetControl(obj1, obj2, title).
                    if (res <= 0) id = string.IsNullOrEmpty(OccTitle2) ? "{0}起必須大於{0}迄" : "{0}必須大於{1}";
                    break;
                case CompareAttribute.GreaterOrEqual:
                    if (res < 0) id = string.IsNullOrEmpty(OccTitle2) ? "{0}起不可小於{0}迄" : "{0}不可小於{1}";
                    break;
                case CompareAttribute.Equal:
                    if (res != 0) id = string.IsNullOrEmpty(OccTitle2) ? "{0}起必須等於{0}迄" : "{0}必須等於{1}";
                    break;
                case CompareAttribute.LessOrEqual:
                    if (res > 0) id = string.IsNullOrEmpty(OccTitle2) ? "{0}起不能大於{0}迄" : "{0}不能大於{1}";
                    break;
                case CompareAttribute.Less:
                    if (res >= 0) id = string.IsNullOrEmpty(OccTitle2) ? "{0}起必須小於{0}迄" : "{0}必須小於{1}";
                    break;
            }
            // A caller's msgFormat receives OccTitle as {0} and OccTitle2 as {1}; both controls go
            // into errList, so later checks skip them.
            if (!string.IsNullOrEmpty(id)) AddErrMsg(string.Format(string.IsNullOrEmpty(msgFormat) ? id : msgFormat, OccTitle, OccTitle2), OccControl1, OccControl2);
        }
    }
}
