/*
 * Checks MultiString's key=value handling and DateUtil's bounds and current-date helpers; none of
 * it touches the database.
 */
using System;
using JalvaTor.Framework.util;
using Xunit;

namespace JalvaTor.Brivaria_certificate.Tests {
    public class FrameworkUtilTests {

        [Fact]
        public void MultiStringTrimsEntriesAndAppendsMissingKeys() {
            var ms = new MultiString(" a = 1 ,b=2,junk", ",");
            Assert.Equal("1", ms.GetStringValueByKey("a"));
            Assert.Null(ms.GetStringValueByKey("c"));
            // Setting an absent key appends it and gives back the rebuilt text, with entries
            // trimmed and joined by ", " and the entry without "=" left out.
            Assert.Equal("a=1, b=2, c=3", ms.SetStringValueByKey("c", "3"));
            Assert.Equal("k=v", new MultiString(null, ",").SetStringValueByKey("k", "v"));
        }

        [Fact]
        public void DayAndYearBoundsAreInclusive() {
            var d = new DateTime(2024, 2, 29, 13, 45, 10);
            Assert.Equal(new DateTime(2024, 2, 29), DateUtil.BeginOfDay(d));
            // End bounds are one tick before the next day or year, so every time inside the period
            // is at or before them.
            Assert.Equal(new DateTime(2024, 3, 1).AddTicks(-1), DateUtil.EndOfDay(d));
            Assert.Equal(new DateTime(2024, 1, 1), DateUtil.BeginOfYear(d));
            Assert.Equal(new DateTime(2025, 1, 1).AddTicks(-1), DateUtil.EndOfYear(d));
        }

        [Fact]
        public void CurrentQuarterAndYearDigitFollowToday() {
            var now = DateTime.Now;
            var end = DateUtil.GetEndOfCurrentQuarter();
            Assert.Equal(0, end.Month % 3);
            Assert.Equal((now.Month - 1) / 3, (end.Month - 1) / 3);
            Assert.Equal(1, end.AddDays(1).Day);
            // Substring(3) of a four-digit year leaves only its last digit.
            Assert.Equal(now.Year.ToString().Substring(3), DateUtil.GetLastNumOfYear());
            Assert.Equal(now.Date.AddYears(-3), DateUtil.Get3YearsAgo().Date);
        }
    }
}
