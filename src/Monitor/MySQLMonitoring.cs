/*
 * Builds the MySQL monitoring catalogue: a process-list group that pairs the COUNT function with
 * the db column of SHOW FULL PROCESSLIST, and a command-status group. The command-status group
 * reads the global Com_ counters as name/value rows and marks them for rotation into columns, for
 * display as a chart and a table.
 */
using System.Collections.Generic;


namespace Cymevio.Database.Monitor
{
    public class MySQLMonitoring : MonitorDataContainer
    {
        public MySQLMonitoring()
            :base()
        {

            DbEngine = Provider.ProviderType.MySql;
            Items.Add(GetProcessList());
            Items.Add(GetCommandsStatus());
        }

        private MonitorGroup GetCommandsStatus()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Command Status";
            mg.Name = "Command Status";

            MonitorItem mi = new MonitorItem();
            mi.Title = "Command Status";
            mi.Name = "Command Status";
            // The item is added before it is configured. This works because the group keeps a
            // reference to the same object, so the later settings still apply.
            mg.Items.Add(mi);
            mi.Live = true;
            mi.AddSeriesFromColumns = true;
            mi.Function = "RotateRowsToColumn";
            mi.ColumnHeaderToRemove = "Com_";
            mi.RotateColumns = "Variable_name,Value";
            // These counters are dropped from the result.
            mi.OmitFields = "Com_change_db,Com_show_options,Com_show_status,Com_show_variables,Com_set_options";
            mi.Enable3D = false;
            mi.Visualize = MonitorItem.VisualizeStyle.ChartAndTable;
            mi.DataQuery = "SHOW /*!50002 GLOBAL */ STATUS WHERE Value>0 AND Variable_name LIKE 'Com\\_%'";

            System.Windows.Forms.DataVisualization.Charting.Series chartSeries = new System.Windows.Forms.DataVisualization.Charting.Series();
            chartSeries.XValueMember = "Variable_name";
            chartSeries.YValueMembers = "Value";
            chartSeries.Palette = System.Windows.Forms.DataVisualization.Charting.ChartColorPalette.BrightPastel;
            chartSeries.Color = System.Drawing.Color.FromArgb(220, 224, 64, 10);
            chartSeries.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            return mg;
        }

        private MonitorGroup GetProcessList()
        {
            MonitorGroup mg = new MonitorGroup();
            mg.Title = "Process List";
            mg.Name = "Process List";

            MonitorItem mi = new MonitorItem();
            mg.Items.Add(mi);
            mi.Name = "Process List";
            mi.Live = true;
            mi.Live = true;
            mi.AggregateResult = true;
            mi.Function = "COUNT";
            mi.ColumnName = "db";
            mi.DataQuery = "SHOW FULL PROCESSLIST";
            return mg;
        }
    }
}
