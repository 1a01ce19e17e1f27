/*
 * Covers the helper libraries. It maps DataTable rows to objects and back, clones, compares and
 * trims objects, round-trips XML, pairs the DataTools compression and encryption calls, reads enum
 * code attributes and configuration, and runs a Timer subclass. By default the mapping matches
 * UPPER_SNAKE column names to PascalCase properties. Person and Badge supply targets with
 * mismatched, nullable, read-only and enum property types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using Xunit;
using PELDERIX.POST.Utility;
using PELDERIX.POST.Utility.Tools;

namespace PELDERIX.POST.Utility.Tests
{
    /// <summary>
    /// Target whose properties map to USER_NAME, AGE, ACTIVE and BIRTH. Age is nullable so a DBNull
    /// cell can map to null.
    /// </summary>
    public class Person
    {
        public string UserName { get; set; }
        public int? Age { get; set; }
        public bool Active { get; set; }
        public DateTime Birth { get; set; }
    }

    /// <summary>
    /// Target for type-mismatch cases: string Age against an int? source, the read-only Active and
    /// Title, long Points, nullable double Rate and enum Kind.
    /// </summary>
    public class Badge
    {
        public string UserName { get; set; }
        public string Age { get; set; }
        public bool Active { get { return false; } }
        public string Title { get { return "Ms"; } }
        public long Points { get; set; }
        public double? Rate { get; set; }
        public Code Kind { get; set; }
    }

    /// <summary>
    /// Only One carries both attributes, so Two tests the empty-string fallback.
    /// </summary>
    public enum Code
    {
        [CodeValue("1"), CodeDesc("One")]
        One,
        Two
    }

    public class ToolsTests
    {
        [Fact]
        public void DataTableRowsBecomeObjects()
        {
            var dt = new DataTable();
            dt.Columns.Add("USER_NAME", typeof(string));
            dt.Columns.Add("AGE", typeof(string));
            dt.Columns.Add("ACTIVE", typeof(int));
            dt.Columns.Add("BIRTH", typeof(string));
            // The cells need conversion: "30" to int?, 1 to true and "2000/01/02" to DateTime. The
            // second row checks DBNull becoming null and the unparsable "x" leaving
            // DateTime.MinValue.
            dt.Rows.Add(" Amy ", "30", 1, "2000/01/02");
            dt.Rows.Add("Bob", DBNull.Value, 0, "x");

            List<Person> list = dt.ToList<Person>();
            // ToList does not trim, so the spaces around Amy remain.
            Assert.Equal(" Amy ", list[0].UserName);
            Assert.Equal(30, list[0].Age);
            Assert.True(list[0].Active);
            Assert.Equal(new DateTime(2000, 1, 2), list[0].Birth);
            Assert.Null(list[1].Age);
            Assert.Equal(DateTime.MinValue, list[1].Birth);
            Assert.Equal("Bob", dt.Rows[1].ToObject<Person>().UserName);
            Assert.Equal("Bob", dt.Select("ACTIVE = 0").ToList<Person>()[0].UserName);
            // With false, names are not converted, so USER_NAME matches no property and UserName
            // stays null.
            Assert.Null(dt.ToList<Person>(false)[0].UserName);

            // TrimTableValue trims string cells in place and returns the table.
            Assert.Equal("Amy", DataTableTools.TrimTableValue(dt).Rows[0]["USER_NAME"]);
            dt.Rows[1]["USER_NAME"] = "  ";
            // FieldOrDefault gives null both for a whitespace-only string and for DBNull, and
            // returns typed values for other cells.
            Assert.Null(dt.Rows[1].FieldOrDefault<string>("USER_NAME"));
            Assert.Null(dt.Rows[1].FieldOrDefault<string>("AGE"));
            Assert.Equal(1, dt.Rows[0].FieldOrDefault<int>("ACTIVE"));

            var scores = new DataTable();
            scores.Columns.Add("POINTS", typeof(long));
            scores.Columns.Add("RATE", typeof(string));
            scores.Columns.Add("KIND", typeof(int));
            scores.Columns.Add("TITLE", typeof(string));
            scores.Rows.Add(7L, "1.5", 1, "Mr");
            // 7L copies into long and "1.5" converts to double?. The int cell 1 leaves Kind at its
            // default, and the read-only Title keeps "Ms".
            Badge badge = scores.Rows[0].ToObject<Badge>();
            Assert.Equal(7L, badge.Points);
            Assert.Equal(1.5, badge.Rate);
            Assert.Equal(default(Code), badge.Kind);
            Assert.Equal("Ms", badge.Title);
        }

        [Fact]
        public void ListsBecomeDataTables()
        {
            // ToDataTable turns property names back into UPPER_SNAKE, and an int? property becomes
            // an int column. With false the property names are kept.
            var dt = new List<Person> { new Person { UserName = "Amy", Age = 30 } }.ToDataTable();
            Assert.Equal("USER_NAME", dt.Columns[0].ColumnName);
            Assert.Equal(typeof(int), dt.Columns["AGE"].DataType);
            Assert.Equal("Amy", dt.Rows[0]["USER_NAME"]);
            Assert.Equal("UserName", new List<Person>().ToDataTable(false).Columns[0].ColumnName);
        }

        [Fact]
        public void ObjectsAreClonedComparedAndTrimmed()
        {
            var a = new Person { UserName = " Amy ", Age = 30 };
            var b = new Person();
            // After CloneProperties, EqualsObject finds the two equal, and changing Age makes them
            // differ. TrimPropertiesValue trims string properties and returns the object.
            ObjectTools.CloneProperties(a, b);
            Assert.True(ObjectTools.EqualsObject(a, b));
            b.Age = 31;
            Assert.False(ObjectTools.EqualsObject(a, b));
            Assert.Equal("Amy", ObjectTools.TrimPropertiesValue(a).UserName);

            var badge = new Badge();
            // Only same-typed, writable properties carry over. UserName copies, while the int? Age
            // of 31 leaves the string Age null.
            ObjectTools.CloneProperties(b, badge);
            Assert.Equal(" Amy ", badge.UserName);
            Assert.Null(badge.Age);
            Assert.Equal("Amy", ObjectTools.TrimPropertiesValue(badge).UserName);
            // Dictionaries with different entries compare unequal.
            Assert.False(ObjectTools.EqualsObject(new Dictionary<string, int> { { "a", 1 } }, new Dictionary<string, int> { { "b", 2 } }));
        }

        [Fact]
        public void XmlRoundTrips()
        {
            string xml;
            Person p;
            // Serialize writes each property as an element. A truncated document makes Deserialize
            // return false instead of throwing.
            Assert.True(XmlTools.Serialize(new Person { UserName = "Amy", Age = 30 }, Encoding.UTF8, out xml));
            Assert.Contains("<UserName>Amy</UserName>", xml);
            Assert.True(XmlTools.Deserialize(xml, Encoding.UTF8, out p));
            Assert.Equal("Amy", p.UserName);
            Assert.Equal(30, p.Age);
            Assert.False(XmlTools.Deserialize("<Person>", Encoding.UTF8, out p));
        }

        [Fact]
        public void DataToolsPairsRoundTripAndAWrongKeyFails()
        {
            byte[] source = Encoding.UTF8.GetBytes("壓縮及加密 data data data data");
            byte[] packed, result;

            // The three pairs are CompressAndEncrypt with DecompressionAndDecryption,
            // CompressionData with DecompressionData, and Encrypt with Decompression. Each
            // restores the source, and a wrong key returns false. The repeated text gives
            // compression something to shrink, and raw bytes fed to DecompressionData return
            // false.
            Assert.True(DataTools.CompressAndEncrypt(source, "key", out packed));
            Assert.True(DataTools.DecompressionAndDecryption(packed, "key", out result));
            Assert.Equal(source, result);
            Assert.False(DataTools.DecompressionAndDecryption(packed, "other", out result));

            Assert.True(DataTools.CompressionData(source, out packed));
            Assert.True(DataTools.DecompressionData(packed, out result));
            Assert.Equal(source, result);
            Assert.False(DataTools.DecompressionData(source, out result));

            Assert.True(DataTools.Encrypt(source, "key", out packed));
            Assert.True(DataTools.Decompression(packed, "key", out result));
            Assert.Equal(source, result);
            Assert.False(DataTools.Decompression(packed, "other", out result));
        }

        [Fact]
        public void EnumCodesAndConfig()
        {
            // The attribute values are returned as written, and a member without attributes gives
            // "".
            Assert.Equal("1", Code.One.GetCodeValue());
            Assert.Equal("One", Code.One.GetCodeDesc());
            Assert.Equal("", Code.Two.GetCodeValue());
            Assert.Equal("", Code.Two.GetCodeDesc());

            // GetConfig reads an appSettings key and returns null for a missing one.
            // GetCommonConfig exposes the same settings.
            Assert.Equal("100", CommonConfig.GetConfig("ScanTime"));
            Assert.Null(CommonConfig.GetConfig("NoSuchKey"));
            Assert.Equal("100", CommonConfig.GetCommonConfig().AppSettings.Settings["ScanTime"].Value);
        }

        /// <summary>
        /// Signals Ran from ProcessData so the test can see the timer's callback ran.
        /// </summary>
        private class Job : PELDERIX.POST.Utility.Timer
        {
            public readonly ManualResetEvent Ran = new ManualResetEvent(false);

            public Job() : base("TimerTests")
            {
            }

            protected override void ProcessData()
            {
                Ran.Set();
            }
        }

        [Fact]
        public void TimerRunsProcessData()
        {
            var job = new Job();
            // The 300 ms wait shows nothing runs before StartTimer, and the 5 s wait leaves room
            // for the first tick.
            Assert.False(job.Ran.WaitOne(300));
            job.StartTimer();
            Assert.True(job.Ran.WaitOne(5000));
        }
    }
}
