namespace Teltebex.PalSist.Business.Services
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Base of the reports: writes a table as CSV, one line a row, every field in double quotes
    /// with its own quotes doubled, so the depot systems read commas inside a value as text.
    /// </summary>
    public abstract class ReportBase
    {
        /// <summary>
        /// With includeHeader the column names come first; the manifest exports leave them out,
        /// since every line of the files exchanged is a consignment.
        /// </summary>
        protected void ProduceCSV(DataTable table, TextWriter output, bool includeHeader)
        {
            if (includeHeader)
                output.WriteLine(String.Join(",", table.Columns.Cast<DataColumn>().Select(c => quote(c.ColumnName))));

            foreach (DataRow row in table.Rows)
                output.WriteLine(String.Join(",", row.ItemArray.Select(v => quote(Convert.ToString(v)))));

            output.Flush();
        }

        private static string quote(string value)
        {
            return "\"" + (value ?? String.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
