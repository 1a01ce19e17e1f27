/*
 * Checks BaseValidator through a minimal subclass V. Each test binds one or two controls with a
 * caption, using SetControl, SetControl2 or SetControlById, then chains check methods and compares
 * the trimmed GetMsg text. An empty string means every check passed. Controls are bare TextBoxes
 * or ones found by ID in a plain naming container, so no page lifecycle runs. IsValidate and the
 * confirm message are checked on their own at the end.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Xunit;
using PELDERIX.POST.Utility.Regular;

namespace PELDERIX.POST.Utility.Tests
{
    /// <summary>
    /// Closes the self-referencing generic, so every chained check returns V and can be passed
    /// through Msg as a Func&lt;V, V&gt;.
    /// </summary>
    public class V : BaseValidator<V>
    {
    }

    /// <summary>A naming container in place of a Page: under Mono a Page in the test host's AppDomain swaps the configuration system.</summary>
    public class Container : Control, INamingContainer
    {
    }

    public class BaseValidatorTests
    {
        private static TextBox Box(string text)
        {
            return new TextBox { Text = text };
        }

        /// <summary>Runs one check on a fresh validator and returns its message.</summary>
        private static string Msg(System.Func<V, V> check)
        {
            // The expected strings carry no surrounding whitespace, so the message is trimmed
            // before comparison.
            return check(new V()).GetMsg.Trim();
        }

        [Fact]
        public void SingleValueChecks()
        {
            Assert.Equal("A不得為空白", Msg(v => v.SetControl(Box(""), "A").IsRequired()));
            // A Label with text also passes IsRequired, so the check is not limited to TextBoxes.
            Assert.Equal("", Msg(v => v.SetControl(new Label { Text = "x" }, "A").IsRequired()));
            // The format checks let an empty box through, and only IsRequired rejects blank input.
            // That is why this whole chain yields no message.
            Assert.Equal("", Msg(v => v.SetControl(Box(""), "A").IsEmail().IsDate().IsDecimal(3, 2)));
            Assert.Equal("", Msg(v => v.SetControl(Box("a.b@c.com"), "E").IsEmail()));
            Assert.Equal("E欄位EMail格式錯誤", Msg(v => v.SetControl(Box("a@b"), "E").IsEmail()));
            Assert.Equal("", Msg(v => v.SetControl(Box("2020/01/05"), "D").IsDate()));
            // Month 13 and day 40 are both out of range, so IsDate reports the date-format
            // message.
            Assert.Equal("D輸入錯誤，日期格式錯誤", Msg(v => v.SetControl(Box("2020/13/40"), "D").IsDate()));
            Assert.Equal("", Msg(v => v.SetControl(Box("2021/05"), "M").IsCYYYMM()));
            Assert.Equal("M輸入錯誤，年月格式錯誤", Msg(v => v.SetControl(Box("2021/13"), "M").IsCYYYMM()));
            Assert.Equal("", Msg(v => v.SetControl(Box("123.45"), "N").IsDecimal(3, 2)));
            // IsDecimal(3, 2) allows at most three integer digits and two decimals, so "123.45"
            // passes and "1234.5" fails. The one-argument form rejects "12.5", which has a
            // fraction.
            Assert.Equal("N輸入格式錯誤", Msg(v => v.SetControl(Box("1234.5"), "N").IsDecimal(3, 2)));
            Assert.Equal("N輸入格式錯誤", Msg(v => v.SetControl(Box("12.5"), "N").IsDecimal(3)));
        }

        [Fact]
        public void FirstErrorPerControlOnly()
        {
            var box = Box("");
            // The second IsRequired on the same box, with its own message "again", adds nothing.
            // Only the first error per control is kept, yet the validator is still invalid.
            var v = new V().SetControl(box, "A").IsRequired().SetControl(box, "A").IsRequired("again");
            Assert.Equal("A不得為空白", v.GetMsg.Trim());
            Assert.False(v.IsValidate);
        }

        [Fact]
        public void NumberRangeOneSidedExclusiveTwoSidedInclusive()
        {
            // A bound of -1 means no bound. With only an upper bound, 10 is rejected against 10
            // while 9.5 passes. With only a lower bound, 1 fails against 1. With both bounds (1,
            // 10), 10 passes, so two-sided ranges are inclusive. The message prints 1000 with a
            // thousands separator, and (-1, -1) still requires a number.
            Assert.Equal("N必須小於10", Msg(v => v.SetControl(Box("10"), "N").NumberRange(-1, 10)));
            Assert.Equal("", Msg(v => v.SetControl(Box("9.5"), "N").NumberRange(-1, 10)));
            Assert.Equal("N必須大於1", Msg(v => v.SetControl(Box("1"), "N").NumberRange(1, -1)));
            Assert.Equal("", Msg(v => v.SetControl(Box("10"), "N").NumberRange(1, 10)));
            Assert.Equal("N必須介於1~1,000之間", Msg(v => v.SetControl(Box("1001"), "N").NumberRange(1, 1000)));
            Assert.Equal("N必須是數字", Msg(v => v.SetControl(Box("abc"), "N").NumberRange(-1, -1)));
        }

        [Fact]
        public void IntegerAndLengthRanges()
        {
            // IntegerRange is inclusive at both ends, so 5 passes and 6 fails for (1, 5). "1.5" is
            // rejected as not an integer before any range check.
            Assert.Equal("", Msg(v => v.SetControl(Box("5"), "I").IntegerRange(1, 5)));
            Assert.Equal("I必須在1～5之間", Msg(v => v.SetControl(Box("6"), "I").IntegerRange(1, 5)));
            Assert.Equal("I必須是整數", Msg(v => v.SetControl(Box("1.5"), "I").IntegerRange(1, 5)));

            // A 0 leaves that side of LenRange open. (0, 3) caps the length at 3, (3, 0) requires
            // at least 3, equal bounds demand an exact length, and other pairs require a length
            // between the two, inclusive.
            Assert.Equal("L長度不可大於3", Msg(v => v.SetControl(Box("abcd"), "L").LenRange(0, 3)));
            Assert.Equal("L長度不可小於3", Msg(v => v.SetControl(Box("ab"), "L").LenRange(3, 0)));
            Assert.Equal("L長度必須為2位數", Msg(v => v.SetControl(Box("abc"), "L").LenRange(2, 2)));
            Assert.Equal("L長度必須在2～4之間", Msg(v => v.SetControl(Box("abcde"), "L").LenRange(2, 4)));
            Assert.Equal("", Msg(v => v.SetControl(Box("abc"), "L").LenRange(2, 4)));
        }

        [Fact]
        public void Comparisons()
        {
            // With two boxes and one caption, the messages name the first box with the caption
            // plus 起 and the second with the caption plus 迄. Compare orders the values as text, so
            // "9" is not less than "10", while DecimalCompare orders them as numbers and passes.
            Assert.Equal("", Msg(v => v.SetControl(Box("b"), Box("a"), "S").Compare(V.CompareAttribute.Greater)));
            Assert.Equal("S起必須小於S迄", Msg(v => v.SetControl(Box("9"), Box("10"), "S").Compare(V.CompareAttribute.Less)));
            Assert.Equal("", Msg(v => v.SetControl(Box("9"), Box("10"), "S").DecimalCompare(V.CompareAttribute.Less)));
            // SetControl2 gives the second control its own caption, which the message uses in
            // place of the 起/迄 pair.
            Assert.Equal("A必須等於B", Msg(v => v.SetControl(Box("1"), "A").SetControl2(Box("2"), "B").DecimalCompare(V.CompareAttribute.Equal)));
            // DateCompare and YYYMMCompare parse their formats before comparing. A later start
            // date fails LessOrEqual, and an earlier start month fails GreaterOrEqual.
            Assert.Equal("D起不能大於D迄", Msg(v => v.SetControl(Box("2020/01/02"), Box("2020/01/01"), "D").DateCompare(V.CompareAttribute.LessOrEqual)));
            Assert.Equal("M起不可小於M迄", Msg(v => v.SetControl(Box("2021/05"), Box("2021/06"), "M").YYYMMCompare(V.CompareAttribute.GreaterOrEqual)));
        }

        [Fact]
        public void CoexistAndControlsById()
        {
            // IsCoexist fails when only one of the pair is filled and passes when both are blank.
            Assert.Equal("A及B必須同時存在", Msg(v => v.SetControl(Box("x"), "A").SetControl2(Box(""), "B").IsCoexist()));
            Assert.Equal("", Msg(v => v.SetControl(Box(""), "A").SetControl2(Box(""), "B").IsCoexist()));
            // SetControlById with an empty third argument leaves IsRequired reporting the field as
            // blank.
            Assert.Equal("I不得為空白", Msg(v => v.SetControlById("txtI", "I", "").IsRequired()));

            var page = new Container();
            page.Controls.Add(new TextBox { ID = "txtB", Text = "" });
            // Controls are looked up by ID among the container's children. A missing ID gives the
            // not-found message, which is the only message here because IsDate on the blank box
            // passed.
            Assert.Equal("B不得為空白", Msg(v => v.SetControl(page, "txtB", "B").IsRequired()));
            Assert.Equal("找不到C控制項", Msg(v => v.SetControl(page, "txtB", "B").IsDate().SetControl(page, "nope", "C").IsRequired()));
            // SetControl2 reports a missing control on its own, without any check being chained.
            Assert.Equal("找不到C控制項", Msg(v => v.SetControl2(page, "nope", "C")));
        }

        [Fact]
        public void ConfirmToNotBlocksValidation()
        {
            var v = new V();
            // A fresh validator is valid, and adding a confirm message keeps it valid. Only
            // setting ConfirmToNot makes IsValidate false.
            Assert.True(v.IsValidate);
            v.AddConfirmMsg("確定?");
            Assert.Equal("確定?", v.GetConfirmMsg.Trim());
            v.ConfirmToNot = true;
            Assert.False(v.IsValidate);
        }
    }
}
