/*
 * Builds the PostgreSQL monitor layout from four groups: process list, database statistics, table
 * statistics and table I/O statistics. Each group is made by a builder method and added to Items
 * in the constructor's order. The process group defines its two items inline on pg_stat_activity.
 * The other groups hold prebuilt monitor items that carry their own queries.
 */
using Cymevio.Database.Provider;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Monitoring.Monitors;
using Cymevio.Database.Monitoring.Monitors.SQLServer;

namespace Cymevio.Database.Monitor
{
    public class PostgreSQLMonitorData:MonitorDataContainer
    {
        public PostgreSQLMonitorData()
        {
            // Matched by DatabaseMonitor.GetMonitorContainer against the provider type.
            DbEngine = ProviderType.PostgreSQL;
            Items.Add(GetProcessList());
            Items.Add(GetDatabaseStat());
            Items.Add(GetTableStat());
            Items.Add(GetTableIOStat());
        }

        MonitorGroup GetProcessList()
        {
            var containerGroup = new MonitorGroup();
            containerGroup.Title = "Process List";
            containerGroup.Name = "Process List";
            
            var item = new MonitorItem();
            item.Name = "Process Activity";
            item.Live = true;
            // Aggregated result: COUNT over the datname column, charted as the single postgres
            // series; no Visualize style is set, so the base default applies.
            item.AggregateResult = true;
            item.Function = "COUNT";
            item.ColumnName = "datname";
            item.DataQuery = "select * from pg_stat_activity";
            containerGroup.Items.Add(item);

            ChartHelper.AddSerie("postgres", item);
            
            // A second item on the same query, shown as a table of the raw activity rows.
            item = new MonitorItem();
            item.Name = "Process Activity";
            item.Title = "Process Activity";
            item.Visualize = MonitorItem.VisualizeStyle.Table;
            item.Live = true;
            item.AggregateResult = true;
            item.DataQuery = "select * from pg_stat_activity";
            containerGroup.Items.Add(item);

            return containerGroup;
        }
        MonitorGroup GetDatabaseStat()
        {
            
           
            var group = new MonitorGroup();

            group.Title = "Database Statistics";
            group.Name = "Database Statistics";
            
            #region Db Statistics
            
            // PercentForHeight shares the group height between chart and table, 70 and 30 here.
            group.Items.Add(new PostgreDatabaseStatChart() { PercentForHeight=70});

            group.Items.Add(new PostgreDatabaseStatTable() { PercentForHeight = 30});

            #endregion
            
            return group;
        }
        MonitorGroup GetTableStat()
        {
            var group = new MonitorGroup();
            group.Title = "Table Statistics";
            group.Name = "Table Statistics";
            #region Table Statistics

            group.Items.Add(new PostgreTableStatChart(){PercentForHeight=100});

           group.Items.Add(new PostgreTableStatTable() {PercentForHeight = 50});

            #endregion
            return group;
        }
        MonitorGroup GetTableIOStat()
        {
            var group = new MonitorGroup();
            group.Title = "Table I/OStatistics";
            group.Name = "Table IO Statistics";
            // No PercentForHeight is given, so the item keeps its base default.
            group.Items.Add(new PostgreTableIOStatChart());
            return group;
        }

    }
}
