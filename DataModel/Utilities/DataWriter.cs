using System.Data;
using System.IO;
using System.Linq;

namespace DataModel.Utilities
{
    public static class DataWriter
    {
        /// <summary>
        /// Writes the table as CSV: a line of the column names, then one line a row.
        /// </summary>
        public static void WriteDataTable(DataTable table, string filePath)
        {
            using (var writer = new StreamWriter(filePath))
            {
                writer.WriteLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                {
                    writer.WriteLine(string.Join(",", row.ItemArray));
                }
            }
        }
    }
}
