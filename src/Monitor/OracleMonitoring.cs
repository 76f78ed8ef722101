/*
 * Builds the Oracle monitoring catalogue in the constructor as seven groups: CPU usage, process
 * list, all sessions, a performance group, waits/blocks/locks/scans, and two history groups. One
 * query is written inline. Most others are looked up by key through ResHelper.GetResource, so
 * changing a query means editing that resource, not this class. Some groups mix these configured
 * items with item subclasses, such as OracleTablespaceUsage and OracleIndividualCPUSessions, that
 * supply their own data.
 */
using System;
using System.Collections.Generic;

namespace  Cymevio.Database.Monitor
{
    public class OracleMonitoring : MonitorDataContainer
    {
        public OracleMonitoring():base()
        {
            // Marks the container as belonging to the Oracle provider type.
            DbEngine = Provider.ProviderType.Oracle;

            Items.Add(GetCPUStatus());
            Items.Add(GetProcessList());
            
            #region Cymevio
            Items.Add(GetSessions());
            Items.Add(new Database.Monitoring.MGOraclePerformance());
            Items.Add(GetWaitsLocksBlocks());
            Items.Add(GetHistory());
            Items.Add(GetHistory2());
            #endregion
        }

        private MonitorGroup GetProcessList()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Process List";
            mg.Name = "Process List";

            // The (+) outer join keeps sessions with no current SQL, leaving sql_text null; the
            // child cursor number keeps it to one row per session. Only USER sessions are listed,
            // not background ones.
            string query = @"SELECT sess.process, sess.status, sess.username, sess.schemaname as schemaname, sql.sql_text FROM v$session sess, v$sql sql  WHERE sql.sql_id(+) = sess.sql_id AND sql.child_number(+) = sess.sql_child_number AND sess.type = 'USER' ";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Process List";
            mi.Live = true;
            mi.AggregateResult = true;
            mi.Function = "COUNT";
            // This must match the schemaname alias in the query above for the COUNT function to
            // find its column.
            mi.ColumnName = "schemaname";
            mi.DataQuery = query;
            mg.Items.Add(mi);

            // The item is passed to ChartHelper.AddSerie with the name SYSTEM once its query and
            // aggregate settings are in place.
            Monitoring.ChartHelper.AddSerie("SYSTEM",mi);
            return mg;
        }

        /// <summary>
        /// Both CPU views are item classes rather than configured MonitorItems;
        /// OracleIndividualCPUSessions is the per-session one.
        /// </summary>
        private MonitorGroup GetCPUStatus()
        {
            return new MonitorGroup
            {
                Title = "CPU Usage",
                Name = "CPU Usage",
                Items =
                {
                    new Monitoring.CPUSessions(),
                    new Cymevio.Database.Monitoring.OracleIndividualCPUSessions()
                }
            };
        }
        
        #region Cymevio

        private MonitorGroup GetSessions()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "All Sessions";
            mg.Name = "All Sessions";


            // The session query comes from the resource key Oracle_All_Sessions. An empty Function
            // and ColumnName mean no post-processing name is configured, so the rows are shown as
            // returned.
            string query = Logic.ResHelper.GetResource("Oracle_All_Sessions");

            MonitorItem mi = new MonitorItem();
            mi.Title = "All Sessions";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = query;
            mg.Items.Add(mi);
            return mg;
        }

        /// <summary>
        /// One mi variable is reused for four items. Each new MonitorItem is created only after the
        /// previous one has been added, so the earlier items in the group keep their own settings.
        /// Each item takes its query from its own resource key.
        /// </summary>
        private MonitorGroup GetWaitsLocksBlocks()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Waits-Blocks-Locks-Scans";
            mg.Name = "Waits-Blocks-Locks-Scans";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Waits";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Waits");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Blocks";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Blocks");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Locks";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Locks");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Long Scans";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Long_Scans");
            mg.Items.Add(mi);
            return mg;
        }

        /// <summary>
        /// Four live tables, each backed by its own resource query, in the order CPU-heavy queries,
        /// buffer gets, table changes and SGA resizes.
        /// </summary>
        private MonitorGroup GetHistory()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "History1";
            mg.Name = "History1";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Most CPU Intensive Queries";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Most_CPU_intensive_Queries");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Top Buffer Gets";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Top_Buffer_Gets");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "Table Changes";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Table_changes");
            mg.Items.Add(mi);

            mi = new MonitorItem();
            mi.Title = "SGA Resize";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_SGA_Resize");
            mg.Items.Add(mi);
            
            return mg;
        }

        /// <summary>
        /// Configured items and item subclasses are interleaved, so the group's order is I/O usage,
        /// tablespace usage, stale statistics, then index status.
        /// </summary>
        private MonitorGroup GetHistory2()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "History2";
            mg.Name = "History2";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Input-Output Usage";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_IO_Usage");
            mg.Items.Add(mi);

            mg.Items.Add(new Monitoring.Monitors.OracleTablespaceUsage());

            mi = new MonitorItem();
            mi.Title = "Stale Stats";
            mi.Live = true;
            mi.Visualize = MonitorItem.VisualizeStyle.Table;
            mi.Function = "";
            mi.ColumnName = "";
            mi.DataQuery = Logic.ResHelper.GetResource("Oracle_Stale_Stats");
            mg.Items.Add(mi);

            mg.Items.Add(new Monitoring.Monitors.OracleIndexStatus());

            return mg;
        }
        #endregion

    }
}
