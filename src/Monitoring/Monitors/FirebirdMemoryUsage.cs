using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors
{
    /// <summary>
    /// Charts the memory in use from MON$MEMORY_USAGE, summed per statistics group.
    /// </summary>
    public class FirebirdMemoryUsage : MonitorItem
    {
        public FirebirdMemoryUsage()
        {
            Title = "Memory Usage";
            Live = true;
            AggregateResult = true;
            Function = "SUM";
            ColumnName = "STAT_GROUP";
            ValueColumnName = "MEMORY_USED";
            DataQuery = @"select trim(case mon$stat_group when 0 then 'Database' when 1 then 'Attachments' when 2 then 'Transactions'
  when 3 then 'Statements' else 'Calls' end) as STAT_GROUP, mon$memory_used as MEMORY_USED
from mon$memory_usage";
        }
    }

    /// <summary>
    /// MON$MEMORY_USAGE as a table, with MON$ stripped from the headers.
    /// </summary>
    public class FirebirdMemoryUsageTable : MonitorItem
    {
        public FirebirdMemoryUsageTable()
        {
            Title = "Memory Usage";
            Live = true;
            Visualize = VisualizeStyle.Table;
            Function = "RemoveColumnHeader";
            ColumnHeaderToRemove = "MON$";
            DataQuery = "select * from MON$MEMORY_USAGE";
        }
    }
}
