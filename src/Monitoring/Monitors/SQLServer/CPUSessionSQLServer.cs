/*
 * Reports SQL Server CPU split between the SQL Server process and everything else. GetMonitorData
 * reads up to 30 scheduler-monitor records from the ring buffer, newest first, and extracts
 * SystemIdle and ProcessUtilization from each record's XML. It computes Others as 100 minus both,
 * then writes Total, SQLServer and Others rows into one DataTable that is reused on every call.
 * WriteDataReader is a separate static helper that serializes any reader into a JSON-style text
 * wrapped in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cymevio.Database.Logic;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;
using System.Data.Common;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class CPUSessionSQLServer : MonitorItem
    {
        /// <summary>
        /// Columns are defined once in the constructor. Every call clears the rows and returns this
        /// same instance, so a caller keeping an earlier result sees it overwritten.
        /// </summary>
        DataTable result = new DataTable("CPU");
        public CPUSessionSQLServer()
            : base()
        {
            Title = "CPU Session";
            Live = true;

            result.Columns.Add("Total Time", typeof(double));
            result.Columns.Add("SQLServer", typeof(double));
            result.Columns.Add("Others", typeof(double));
        }

        public override System.Data.DataTable GetMonitorData(Cymevio.Database.Provider.DatabaseProvider provider)
        {
            result.Clear();
            // @ts_now is the current ms_ticks; adding (timestamp - @ts_now) milliseconds to
            // GETDATE() turns a record's tick stamp into wall-clock time, so a record 5000 ticks
            // old shows as 5 seconds ago. With SystemIdle 70 and ProcessUtilization 20, Others is
            // 100 - 70 - 20 = 10.
            string query = @"
declare @ts_now bigint 
select @ts_now = ms_ticks from sys.dm_os_sys_info 

select top 30 record_id, 
	dateadd (ms, (y.[timestamp] -@ts_now), GETDATE()) as EventTime,
SQLProcessUtilization as SQLServer, 
--SystemIdle, 
100 - SystemIdle - SQLProcessUtilization as Others 
from ( 
select 
record.value('(./Record/@id)[1]', 'int') as record_id,  
record.value('(./Record/SchedulerMonitorEvent/SystemHealth/SystemIdle)[1]', 'int')  
as SystemIdle,  
record.value('(./Record/SchedulerMonitorEvent/SystemHealth/ProcessUtilization)[1]',  
'int') as SQLProcessUtilization,  
timestamp  
from (  
select timestamp, convert(xml, record) as record  
from sys.dm_os_ring_buffers  
where ring_buffer_type = N'RING_BUFFER_SCHEDULER_MONITOR'  
and record like '%<SystemHealth>%') as x  
) as y  
order by record_id desc

";
            DbCommand cmd = provider.GetDbCommand(query);
            // OpenConnection is inside the try, so CloseConnection runs whether opening, reading
            // or converting fails.
            try
            {
                provider.OpenConnection();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        double SQLServer = Convert.ToDouble(reader["SQLServer"]);
                        double Others = Convert.ToDouble(reader["Others"]);
                        // Equals 100 minus SystemIdle: 20 + 10 gives 30.
                        double Total = SQLServer + Others;

                        DataRow dr = result.NewRow();
                        // The row is attached before its values are set; the double-typed columns
                        // accept the assignments either way.
                        result.Rows.Add(dr);
                        dr["Total Time"] = Total;
                        dr["SQLServer"] = SQLServer;
                        dr["Others"] = Others;
                    }
                }
            }
            finally { provider.CloseConnection(); }
            return result;
        }

        static void WriteDataReader(StringBuilder sb, IDataReader reader)
        {
            // A null reader or one with no fields produces the bare text null.
            if (reader == null || reader.FieldCount == 0)
            {
                sb.Append("null");
                return;
            }
            int cnt = 0;
            sb.Append("({\"data\":[");
            sb.Append(Environment.NewLine);
            while (reader.Read())
            {
                sb.Append("{");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    sb.Append("\"" + reader.GetName(i) + "\":");
                    object val = reader[i];
                    if (val == null || Convert.IsDBNull(val))
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        double d;
                        // A value that parses as a number under invariant culture is written
                        // unquoted; anything else is wrapped in quotes.
                        if (Double.TryParse(Convert.ToString(val),
                            System.Globalization.NumberStyles.Any,
                            System.Globalization.NumberFormatInfo.InvariantInfo, out d))
                        {
                            sb.Append(Convert.ToString(val));
                        }
                        else
                        {
                            sb.Append("\"" + Convert.ToString(val) + "\"");
                        }
                    }
                    sb.Append(",");
                    sb.Append(Environment.NewLine);
                }

                // After each field the builder ends with "," plus NewLine, so the comma sits
                // NewLine.Length + 1 characters from the end. With "\r\n" the text ends ",\r\n"
                // and the comma is at Length - 3; removing it leaves the newline, and the object
                // closes without a trailing comma.
                if (reader.FieldCount > 0 && sb[sb.Length - 1 - Environment.NewLine.Length] == ',')
                {
                    sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1);
                }
                sb.Append("},");
                sb.Append(Environment.NewLine);
                cnt++;
            }
            // Same trim for the "}," that follows the last row. It runs only if at least one row
            // was read, so an empty reader gives "({"data":[" + NewLine + "]})".
            if (cnt > 0 && sb[sb.Length - 1 - Environment.NewLine.Length] == ',')
            {
                sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1);
            }
            sb.Append("]})");
        }
    }
}
