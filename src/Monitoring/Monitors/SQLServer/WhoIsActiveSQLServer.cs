/*
 * A live monitor item that shows the SQL Server user requests running right now as a table; the
 * constructor sets its display options and query text, and each GetMonitorData call runs that
 * query through the supplied provider.
 */
using System.Data;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data.Common;
using System.Windows.Forms.DataVisualization.Charting;
using DevComponents.DotNetBar;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public partial class WhoIsActiveSQLServer:MonitorItem
    {
        /// <summary>
        /// GetMonitorData clears it before every query.
        /// </summary>
        DataTable result;
        string whoisActive;

        public WhoIsActiveSQLServer()
        {
            Title = "Active Processes";
            Live = true;
            Visualize = VisualizeStyle.Table;
            result = new DataTable("Processes");
            // Joins each running request to its session and statement text, keeps only user
            // sessions other than the one issuing this query (@@SPID), and puts the
            // longest-running requests first.
            whoisActive = @"SELECT r.session_id, s.login_name, s.host_name, DB_NAME(r.database_id) AS database_name, r.status, r.command,
r.wait_type, r.wait_time, r.blocking_session_id, r.cpu_time, r.total_elapsed_time, r.reads, r.writes, r.logical_reads, t.text AS sql_text
FROM sys.dm_exec_requests r
INNER JOIN sys.dm_exec_sessions s ON s.session_id = r.session_id
CROSS APPLY sys.dm_exec_sql_text(r.sql_handle) t
WHERE s.is_user_process = 1 AND r.session_id <> @@SPID
ORDER BY r.total_elapsed_time DESC";
        }

        /// <summary>
        /// The query runs again on every call, so each result reflects the server at that moment.
        /// </summary>
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            result.Clear();
            // The provider returns a fresh table, and that table, not the cleared field, is what
            // the caller gets.
            return provider.ExecuteSelect(whoisActive);
        }
    }
}
