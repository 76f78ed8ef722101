/*
 * Turns per-session Oracle CPU figures into one row. GetMonitorData runs the
 * Oracle_Session_CPU_Usage resource query and adds one column per result row, named by its Session
 * value, with the CPU value parsed as double in that single row. The CommandText field is not read
 * by GetMonitorData.
 */
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring
{
    public class OracleIndividualCPUSessions : MonitorItem
    {
        string CommandText = @"
SELECT systimestamp as DATETIME,
(SELECT value
  FROM v$osstat
  WHERE stat_name = 'NUM_CPUS') CPU,
          sum(decode(stat_name,'IDLE_TIME', value, NULL)) as idle_time,
           sum(decode(stat_name,'USER_TIME', value, NULL)) as user_time,
           sum(decode(stat_name,'SYS_TIME', value, NULL)) as sys_time,
           sum(decode(stat_name,'IOWAIT_TIME', value, NULL)) as iowait_time,
           sum(decode(stat_name,'NICE_TIME', value, NULL)) as nice_time           
    FROM v$osstat
    WHERE stat_name in ('IDLE_TIME','USER_TIME','SYS_TIME','IOWAIT_TIME','NICE_TIME')
    GROUP BY systimestamp";
        public OracleIndividualCPUSessions()
        {
            Title = "Oracle Individual CPU Sessions";
            Live = true;
            // Set together with the one-row, column-per-session table that GetMonitorData returns.
            AddSeriesFromColumns = true;
        }
        
        public override System.Data.DataTable GetMonitorData(Cymevio.Database.Provider.DatabaseProvider provider)
        {
            string query = ResHelper.GetResource("Oracle_Session_CPU_Usage");
            DataTable result = provider.ExecuteSelect(query);

            DataTable newTable = new DataTable("Session_CPU_Usage");
            DataRow newRow = newTable.NewRow();
            // The row exists before any column. Each column added later extends it, so the
            // assignments below fill that same row.
            newTable.Rows.Add(newRow);

            // Example: rows (Session 12, CPU 3.5) and (Session 40, CPU 1) give columns "12" and
            // "40" holding 3.5 and 1. An empty result leaves one row and no columns. A repeated
            // Session value makes Columns.Add throw DuplicateNameException.
            foreach (DataRow row in result.Rows)
            {
                string sid = row["Session"].ToString();
                newTable.Columns.Add(sid);
                newRow[sid] = double.Parse(row["CPU"].ToString());
            }

            return newTable;
        }


    }
} //end of namespace
