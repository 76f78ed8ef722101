using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    /// <summary>
    /// Live chart of the current user sessions, counted per database.
    /// </summary>
    public class SessionsCurrentSQLServer : MonitorItem
    {
        public SessionsCurrentSQLServer()
        {
            Title = "Current Sessions";
            Live = true;
            AggregateResult = true;
            Function = "COUNT";
            ColumnName = "dbname";
            DataQuery = "SELECT DB_NAME(database_id) AS dbname FROM sys.dm_exec_sessions WHERE is_user_process = 1";
        }
    }
}
