/*
 * Lists SQL Server instances visible on the network, writing every column of every source to the
 * console. Returns the server name of the instance called SQLPalSist.
 */
namespace Teltebex.PalSist.Data.DataAccess
{
    using System;
    using System.Data;
    using System.Data.Sql;
    using System.Linq;

    public class PalSistExists
    {
        /// <summary>
        /// Static, so it keeps its value between calls; when no match is found, the previous result
        /// or an empty string is returned.
        /// </summary>
        private static string palSistServer = string.Empty;
        /// <summary>
        /// The single quotes are part of the value because it goes straight into a DataTable.Select
        /// filter, giving InstanceName = 'SQLPalSist'.
        /// </summary>
        private const string palSistName = @"'SQLPalSist'";

        public static string Setup()
        {
            bool result = false;

            SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;

            DataTable dt = instance.GetDataSources();

            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn col in dt.Columns)
                {
                    Console.WriteLine("{0} = {1}", col.ColumnName, row[col]);
                }

                Console.WriteLine("============================");
            }

            // The same filter runs twice, once to test for a match and once to read the first
            // row's ServerName.
            result = dt.Select(@"InstanceName = " + palSistName).Any();

            if (result)
            {
                try
                {
                    palSistServer = dt.Select(@"InstanceName = " + palSistName).FirstOrDefault()["ServerName"].ToString();
                }
                catch (Exception e)
                {  
                    throw new Exception(e.Message);
                }
                
            }

            return palSistServer;
        }
    }
}
