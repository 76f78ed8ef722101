using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring
{
    /// <summary>
    /// Charts the CPU seconds used by the Oracle user sessions, summed per user.
    /// </summary>
    public class CPUSessions : MonitorItem
    {
        public CPUSessions()
        {
            Title = "CPU Sessions";
            Live = true;
            AggregateResult = true;
            Function = "SUM";
            ColumnName = "USERNAME";
            ValueColumnName = "CPU";
            DataQuery = @"SELECT s.username AS USERNAME, ROUND(st.value / 100, 2) AS CPU
FROM v$session s, v$sesstat st, v$statname n
WHERE st.sid = s.sid AND n.statistic# = st.statistic# AND n.name = 'CPU used by this session' AND s.type = 'USER'";
        }
    }
}
