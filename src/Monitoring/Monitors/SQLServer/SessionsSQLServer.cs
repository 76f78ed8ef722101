/*
 * Returns SQL Server connection counts per client address, host and program, largest first,
 * straight from the query.
 */
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class SessionsSQLServer : MonitorItem
    {
        DataTable result = new DataTable("PerformanceCounters");
        public SessionsSQLServer()
        {
           
            result.Columns.Add("Total Time", typeof(double));
            result.Columns.Add("SQLServer", typeof(double));
            result.Columns.Add("Others", typeof(double));
        }
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            result.Clear();
            // Joins sessions to connections on session_id, so each connection counts once toward
            // its address, host and program group.
            string query = @"            
SELECT dec.client_net_address as IP, des.host_name as Host, COUNT(dec.session_id) AS Connections, des.program_name as Program FROM sys.dm_exec_sessions AS des INNER JOIN sys.dm_exec_connections AS dec ON des.session_id = dec.session_id GROUP BY dec.client_net_address, des.program_name, des.host_name ORDER BY Connections desc
   ";
            return provider.ExecuteSelect(query);
        }

       
    }

}
