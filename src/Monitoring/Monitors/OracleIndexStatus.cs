using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors
{
    /// <summary>
    /// A table of the indexes that are not usable or are deeper than four levels.
    /// </summary>
    public class OracleIndexStatus : MonitorItem
    {
        public OracleIndexStatus()
            : base()
        {
            Title = "Index Status";
            Live = true;
            Visualize = VisualizeStyle.Table;
            DataQuery = @"SELECT owner, index_name, table_name, index_type, status, blevel, leaf_blocks, distinct_keys, last_analyzed
FROM dba_indexes
WHERE status NOT IN ('VALID', 'N/A') OR blevel > 3
ORDER BY owner, index_name";
        }
    }
}
