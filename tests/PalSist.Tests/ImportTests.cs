/*
 * Builds one Sirius line and one Pall-Ex line field by field and splits each one on its separator,
 * with the first value's leading quote removed. Each model is then checked for reading its values
 * from fixed column positions and converting the dates, times and amounts it finds there.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Teltebex.PalSist.Business.Model;
using Xunit;

namespace PalSist.Tests
{
    /// <summary>
    /// The inbound import: CSV lines split as InboundController splits them.
    /// </summary>
    public class ImportTests
    {
        public ImportTests()
        {
            // The day-first dates and dot-decimal amounts below assume the en-GB culture, so it is
            // fixed for the thread whatever the machine's setting.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
        }

        [Fact]
        public void SiriusLineIsReadByPosition()
        {
            var fields = Enumerable.Repeat(string.Empty, 97).ToArray();
            fields[0] = "U123";
            fields[2] = "C0001";
            fields[49] = "E";
            fields[52] = "24/12/2026";
            fields[53] = "36000";
            fields[77] = "12.50";
            // Every field is quoted and joined with "," between fields, giving "U123","","C0001",…
            // so the separator between fields is the three characters quote, comma, quote.
            string line = "\"" + string.Join("\",\"", fields) + "\"";

            // Splitting on the three-character separator leaves a stray quote only on the first
            // value ("U123 becomes U123 once stripped) and on the last value, which is empty here.
            string[] values = line.Split(new string[] { "\",\"" }, StringSplitOptions.None);
            values[0] = values[0].Replace("\"", string.Empty);
            var sirius = new SiriusCSV(values);

            Assert.Equal("U123", sirius.UniqueConID);
            Assert.Equal("C0001", sirius.Number);
            Assert.Equal("E", sirius.Delivery_Surcharge_Code);
            Assert.Equal(new DateTime(2026, 12, 24), sirius.Delivery_Duedate);
            // The due time is taken as the whole number 36000 written in column 53.
            Assert.Equal(36000, sirius.Delivery_Duetime);
            Assert.Equal(12.50m, sirius.Customer_Price);
        }

        [Fact]
        public void PallExLineIsReadByPosition()
        {
            var fields = Enumerable.Repeat(string.Empty, 44).ToArray();
            // A plain comma split keeps quotes that sit inside fields: only the first value is
            // stripped, while field 43 reaches Pall_ExCSV as "99.5" with its quotes, and the
            // assertion below still expects 99.5 from it.
            fields[0] = "\"J1";
            fields[6] = "ORD7";
            fields[30] = "24/12/2026";
            fields[31] = "10:30";
            fields[43] = "\"99.5\"";
            string[] values = string.Join(",", fields).Split(new string[] { "," }, StringSplitOptions.None);
            values[0] = values[0].Replace("\"", string.Empty);
            var pallEx = new Pall_ExCSV(values);

            Assert.Equal("J1", pallEx.MP3JobNo);
            Assert.Equal("ORD7", pallEx.OrderNo);
            Assert.Equal(new DateTime(2026, 12, 24), pallEx.DelDate);
            // The time 10:30 becomes seconds since midnight: 10 × 3600 + 30 × 60 = 37800.
            Assert.Equal(37800, pallEx.DelTime);
            Assert.Equal(99.5m, pallEx.TotalRate);

            // A short row leaves the later fields empty.
            var shortRow = new Pall_ExCSV(new[] { "J2" });
            Assert.Equal(DateTime.MinValue, shortRow.DelDate);
            Assert.Equal(decimal.Zero, shortRow.TotalRate);
        }
    }
}
