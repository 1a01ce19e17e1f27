/*
 * Checks static helpers for ROC dates, identity and business numbers, and text formats. An ROC
 * year is the Gregorian year minus 1911, so 2021 becomes 110, and a two-digit ROC year 99 becomes
 * 2010. Number and text checks either return bool or use a tri-state int: 1 valid, 0 empty, -1
 * invalid.
 */
using System;
using Xunit;
using PELDERIX.POST.Utility.Regular;

namespace PELDERIX.POST.Utility.Tests
{
    public class RegularTests
    {
        [Fact]
        public void DatesConvertBetweenRocAndGregorian()
        {
            DateTime d;
            DateTime? nd;
            // "2021/5/01" converts to 110/05/01, but "2021/5/1" gives an empty string: a one-digit
            // month is accepted here and a one-digit day is not.
            Assert.Equal("110/05/01", Date.ConvertEDateTime("2021/5/01", "yyy/MM/dd"));
            Assert.Equal("", Date.ConvertEDateTime("2021/5/1", "yyy/MM/dd"));
            Assert.Equal("110", Date.ConvertEDateTime(new DateTime(2021, 5, 1), "yyy"));
            // ValidateEDateTime also accepts the compact yyyyMMdd form.
            Assert.True(Date.ValidateEDateTime("20210501", out d));
            Assert.Equal(new DateTime(2021, 5, 1), d);

            // ConvertCDateTime accepts slashed dates with one-digit parts and compact ROC digits.
            // Seven digits give a date, six use a two-digit year, eleven add HHmm and thirteen add
            // seconds.
            Assert.True(Date.ConvertCDateTime("110/5/1", out d));
            Assert.Equal(new DateTime(2021, 5, 1), d);
            Assert.True(Date.ConvertCDateTime("1100501", out d));
            Assert.Equal(new DateTime(2021, 5, 1), d);
            Assert.True(Date.ConvertCDateTime("991231", out d));
            Assert.Equal(new DateTime(2010, 12, 31), d);
            Assert.True(Date.ConvertCDateTime("11005011230", out d));
            Assert.Equal(new DateTime(2021, 5, 1, 12, 30, 0), d);
            Assert.True(Date.ConvertCDateTime("1100501123045", out nd));
            Assert.Equal(new DateTime(2021, 5, 1, 12, 30, 45), nd);
            // The nullable overload returns false and sets null when given month 13.
            Assert.False(Date.ConvertCDateTime("110/13/1", out nd));
            Assert.Null(nd);
            // The string overloads parse the ROC date or take a DateTime, then format it with the
            // given pattern.
            Assert.Equal("2021-05-01", Date.ConvertCDateTime("110/5/1", "yyyy-MM-dd"));
            Assert.Equal("2021-05-01", Date.ConvertCDateTime(new DateTime(2021, 5, 1), "yyyy-MM-dd"));
        }

        [Fact]
        public void IdentityNumbers()
        {
            // The leading letter may be either case. A changed check digit fails, and a second
            // digit of 3 fails.
            Assert.True(IdentifyNo.IsIDNo("A123456789"));
            Assert.True(IdentifyNo.IsIDNo("a123456789"));
            Assert.False(IdentifyNo.IsIDNo("A123456788"));
            Assert.False(IdentifyNo.IsIDNo("A323456789"));

            // IsForeignerID accepts two-letter numbers and a date-plus-letters form, and rejects
            // that form with month 13. IsForeignerIDNo accepts a number IsForeignerID rejects and
            // rejects the date form, so the two checks differ.
            Assert.True(IdentifyNo.IsForeignerID("AC01234567"));
            Assert.True(IdentifyNo.IsForeignerID("ac01234567"));
            Assert.False(IdentifyNo.IsForeignerID("AC01234568"));
            Assert.True(IdentifyNo.IsForeignerIDNo("fa01234568"));
            Assert.False(IdentifyNo.IsForeignerIDNo("19900101AB"));
            Assert.True(IdentifyNo.IsForeignerID("19900101AB"));
            Assert.False(IdentifyNo.IsForeignerID("19901301AB"));

            // Juristic-person numbers are eight digits. Changing the last digit of a valid one
            // fails.
            Assert.True(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.JuristicPerson, "04595257"));
            Assert.True(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.JuristicPerson, "10000078"));
            Assert.False(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.JuristicPerson, "04595258"));
            // NaturalPerson accepts the foreigner-style number that NaturalPersonNonF rejects.
            // Foreigner rejects a citizen number, and the overload without a type accepts a
            // business number but rejects short input.
            Assert.True(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.NaturalPerson, "AD01234569"));
            Assert.False(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.NaturalPersonNonF, "AD01234569"));
            Assert.False(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.Foreigner, "A123456789"));
            Assert.False(IdentifyNo.IsIdentifyNo(IdentifyNo.IdentifyType.NaturalPerson, "04595257"));
            Assert.True(IdentifyNo.IsIdentifyNo("04595257"));
            Assert.False(IdentifyNo.IsIdentifyNo("X1"));
        }

        [Fact]
        public void TextChecks()
        {
            // IsEmail requires a dot in the domain and returns false for null.
            Assert.True(Txt.IsEmail("a.b@example.com"));
            Assert.False(Txt.IsEmail("a@b"));
            Assert.False(Txt.IsEmail(null));

            // The optional (min, max) lengths treat 0 as unbounded. (0, 3) rejects four digits,
            // (3, 0) accepts three and rejects two, and (2, 4) accepts four. Leading zeros are
            // allowed.
            Assert.Equal(0, Txt.IsNumber(""));
            Assert.Equal(1, Txt.IsNumber("0123"));
            Assert.Equal(-1, Txt.IsNumber("12a"));
            Assert.Equal(-1, Txt.IsNumber("1234", 0, 3));
            Assert.Equal(1, Txt.IsNumber("123", 3, 0));
            Assert.Equal(-1, Txt.IsNumber("12", 3, 0));
            Assert.Equal(1, Txt.IsNumber("1234", 2, 4));

            // IsDecimal accepts a sign. (2, 2) limits integer and fraction digits to two each. (0,
            // 2) leaves the integer part unlimited, and the one-argument form rejects a fraction
            // here.
            Assert.True(Txt.IsDecimal("-1.5"));
            Assert.True(Txt.IsDecimal("12.34", 2, 2));
            Assert.False(Txt.IsDecimal("12.345", 2, 2));
            Assert.False(Txt.IsDecimal("1.2", 2));
            Assert.True(Txt.IsDecimal("12345.67", 0, 2));
            Assert.False(Txt.IsDecimal("1.234", 0, 2));

            // IsAmount(3, 2) rejects 1000, which has four integer digits. IsAlphaNumeric returns 0
            // for null and -1 for a hyphen.
            Assert.Equal(1, Txt.IsAmount("100.25", 3, 2));
            Assert.Equal(-1, Txt.IsAmount("1000", 3, 2));
            Assert.Equal(0, Txt.IsAlphaNumeric(null));
            Assert.Equal(1, Txt.IsAlphaNumeric("aZ09"));
            Assert.Equal(-1, Txt.IsAlphaNumeric("a-b"));
        }
    }
}
