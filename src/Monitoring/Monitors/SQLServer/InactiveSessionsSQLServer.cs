/*
 * Lists user sessions that hold an open transaction, are not running and last finished a request
 * more than a day ago, oldest first. When the query returns no rows, a one-row Info table with a
 * message is returned instead, so the table view is not empty.
 */
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class InactiveSessionsSQLServer : MonitorItem
    {
        /// <summary>
        /// Reused on each call; it is cleared before the message row is added, so it holds only
        /// that row.
        /// </summary>
        DataTable inforesult = new DataTable("Info");
        public InactiveSessionsSQLServer()
        {
            Title = "Inactive Sessions";
            Visualize = Cymevio.Database.Monitor.MonitorItem.VisualizeStyle.Table;
            inforesult.Columns.Add("Info", typeof(string));
        }
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            // @days_old is 1, and the message text below states the same age, so changing one
            // means changing both.
            string query = @"
DECLARE @days_old SMALLINT 
SELECT @days_old = 1 
 
SELECT des.session_id , 
DATEDIFF(dd, des.last_request_end_time, GETDATE()) as days,
 des.login_time , 
 des.last_request_start_time , 
 des.last_request_end_time , 
 des.[status] , 
 des.[program_name] , 
 des.cpu_time , 
 des.total_elapsed_time , 
 des.memory_usage , 
 des.total_scheduled_time , 
 des.total_elapsed_time , 
 des.reads , 
 des.writes , 
 des.logical_reads , 
 des.row_count , 
 des.is_user_process 
FROM sys.dm_exec_sessions des 
 INNER JOIN sys.dm_tran_session_transactions dtst 
 ON des.session_id = dtst.session_id 
WHERE des.is_user_process = 1 
 AND des.last_request_end_time < DATEADD(dd, -@days_old, GETDATE()) 
 AND des.status != 'Running' 
ORDER BY des.last_request_end_time
";
            var result =  provider.ExecuteSelect(query);
            if (result.Rows.Count == 0)
            {
                inforesult.Clear();
                var infoRow = inforesult.NewRow();
                inforesult.Rows.Add(infoRow);
                infoRow[0]=" No inactive sessions older than 1 day.";

                return inforesult;
            }
            return result;
        }
    }
}
