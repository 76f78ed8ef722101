/*
 * Defines a table monitor titled "Database Files" whose GetMonitorData samples SQL Server per-file
 * I/O statistics twice, one second apart. It returns the per-file deltas sorted by total I/O
 * stall, largest first. It then puts an "Info" column first and writes alert text into the top row
 * when that stall is high. Because of the sort order, checking only the first row is enough to
 * tell whether any file passed the threshold. A static helper also renders any data reader as a
 * parenthesized JSON-like text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;


namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class DatabaseFilesSQLServer : MonitorItem
    {
        private DataTable result = new DataTable("CPU");

        public DatabaseFilesSQLServer()
        {
            this.Title = "Database Files";
            this.Visualize = MonitorItem.VisualizeStyle.Table;
        }

        /// <summary>
        /// Blocks for at least one second because of the query's waitfor delay, and the temporary
        /// table is dropped within the same batch.
        /// </summary>
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            result.Clear();
            // The query stores a baseline in #baseline, waits one second, reads the counters again
            // and joins on database name and physical file name. NULLIF turns a zero stall into
            // NULL instead of dividing by it, so 2.00 MB read with 500 ms of read stall gives
            // 2.00 / 0.5 = 4.00 MB/s and no stall gives NULL.
            string query = "\r\nSELECT DB_NAME(mf.database_id) AS databaseName , \r\n    mf.physical_name , \r\n    divfs.num_of_reads , \r\n    divfs.num_of_bytes_read , \r\n    divfs.io_stall_read_ms , \r\n    divfs.num_of_writes , \r\n    divfs.num_of_bytes_written , \r\n    divfs.io_stall_write_ms , \r\n    divfs.io_stall , \r\n    size_on_disk_bytes , \r\n    GETDATE() AS baselineDate \r\nINTO #baseline \r\nFROM sys.dm_io_virtual_file_stats(NULL, NULL) AS divfs \r\n    JOIN sys.master_files AS mf ON mf.database_id = divfs.database_id \r\n          AND mf.file_id = divfs.file_id\r\n\r\nwaitfor delay '00:00:01'\r\n\r\n;WITH currentLine \r\n     AS ( SELECT DB_NAME(mf.database_id) AS databaseName ,\r\n           mf.physical_name , \r\n           num_of_reads , \r\n           num_of_bytes_read , \r\n           io_stall_read_ms , \r\n           num_of_writes , \r\n           num_of_bytes_written , \r\n           io_stall_write_ms , \r\n           io_stall , \r\n           size_on_disk_bytes , \r\n           GETDATE() AS currentlineDate \r\n     FROM sys.dm_io_virtual_file_stats(NULL, NULL) AS divfs \r\n           JOIN sys.master_files AS mf \r\n              ON mf.database_id = divfs.database_id \r\n                 AND mf.file_id = divfs.file_id \r\n     ) \r\n  SELECT currentLine.databaseName as DB, \r\n     LEFT(currentLine.physical_name, 1) AS drive ,  \r\n\t reverse(left(reverse(currentLine.physical_name),\r\n                    charindex('\\',reverse(currentLine.physical_name),\r\n                              1) - 1)) as [file], \r\n     --gets the time diference in milliseconds since \r\n     -- the baseline was taken \r\n     --DATEDIFF(millisecond,baseLineDate,currentLineDate) AS elapsed_ms,\r\n       cast(round((ROUND((currentLine.num_of_bytes_read - #baseline.num_of_bytes_read + 0.0)/1048576, 2) / NULLIF((currentLine.io_stall_read_ms - #baseline.io_stall_read_ms + 0.0)/1000.0, 0)),2) as decimal(8,2)) as [Read MB/s],\r\n       cast(round((ROUND((currentLine.num_of_bytes_written - #baseline.num_of_bytes_written + 0.0)/1048576, 2) / NULLIF((currentLine.io_stall_write_ms - #baseline.io_stall_write_ms + 0.0)/1000.0, 0)),2) as decimal(8,2)) as [Write MB/s],\r\n       currentLine.io_stall - #baseline.io_stall AS io_ms ,\r\n       currentLine.io_stall_read_ms - #baseline.io_stall_read_ms \r\n                                       AS read_ms ,\r\n       currentLine.io_stall_write_ms - #baseline.io_stall_write_ms \r\n                                       AS write_ms ,\r\n       currentLine.num_of_reads - #baseline.num_of_reads \r\n                                       AS reads ,\r\n       currentLine.num_of_bytes_read - #baseline.num_of_bytes_read \r\n                                       AS bytes_read , \r\n       currentLine.num_of_writes - #baseline.num_of_writes \r\n                                       AS writes , \r\n       currentLine.num_of_bytes_written - #baseline.num_of_bytes_written \r\n                                       AS bytes_written \r\n  FROM currentLine \r\n     INNER JOIN #baseline \r\n        ON #baseLine.databaseName = currentLine.databaseName \r\n     AND #baseLine.physical_name = currentLine.physical_name \r\n  --WHERE #baseline.databaseName = 'DatabaseName'\r\n  order by io_ms desc, DB\r\ndrop table #baseline\r\n                    ";
            // The returned table holds the rows of the final SELECT, one per database file.
            DataTable resultTable = provider.ExecuteSelect(query);
            //Add Alert Column
            resultTable.Columns.Add("Info", typeof(string)).SetOrdinal(0);
            // Stays empty when no alert applies, so the top row's Info is blank.
            string Alertsres = "";
            // Reads the top row, which has the largest io_ms; an empty result has no row 0, and
            // the indexer throws.
            double io_ms = double.Parse(resultTable.Rows[0]["io_ms"].ToString());
            //Critical
            if (io_ms > 3000)
            {
                // For example, 3500 ms gives "High IO delay:3500", while exactly 3000 gives no
                // text.
                Alertsres += "High IO delay:" + io_ms;
            }
            // Only the first row gets an Info value; the other rows keep DBNull.
            resultTable.Rows[0]["Info"] = Alertsres;
            return resultTable;
        }

        /// <summary>
        /// Writes ({"data":[ ... ]}) with one object per row and one name:value pair per column. A
        /// null reader or one with no columns writes just null.
        /// </summary>
        private static void WriteDataReader(StringBuilder sb, IDataReader reader)
        {
            if (reader == null || reader.FieldCount == 0)
            {
                sb.Append("null");

                return;
            }
            int length = 0;
            sb.Append("({\"data\":[");
            sb.Append(Environment.NewLine);
            while (reader.Read())
            {
                sb.Append("{");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    sb.Append("\"" + reader.GetName(i) + "\":");
                    // Null and DBNull both become a bare null.
                    object value = reader[i];
                    if (value == null || Convert.IsDBNull(value))
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        double doubleVal;

                        // Text that parses as a number under the invariant culture is written
                        // unquoted, for example 12.5, and anything else is quoted, for example
                        // "abc".
                        if (Double.TryParse(Convert.ToString(value), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out doubleVal))
                        {
                            sb.Append(Convert.ToString(value));
                        }
                        else
                        {
                            sb.Append("\"" + Convert.ToString(value) + "\"");
                        }
                    }

                    sb.Append(",");
                    sb.Append(Environment.NewLine);
                }

                // Every field was followed by a comma and a newline, so the character just before
                // the final newline is the last field's trailing comma, which is removed.
                if (reader.FieldCount > 0 && sb[sb.Length - 1 - Environment.NewLine.Length] == ',')
                {
                    sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1);
                }

                sb.Append("},");
                sb.Append(Environment.NewLine);
                // Counts the rows written, so the closing trim runs only when at least one row
                // object exists.
                length++;
            }

            // Removes the comma after the last row's closing brace; with no rows the output is
            // ({"data":[ followed by a newline and ]}).
            if (length > 0 && sb[sb.Length - 1 - Environment.NewLine.Length] == ',')
            {
                sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1);
            }

            sb.Append("]})");
        }
    }
} 
