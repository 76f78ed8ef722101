/*
 * Polls Oracle system statistics once per refresh and feeds two items from the same run. The group
 * executes a query loaded from a resource and keeps the raw rows in OriginalResultTable. It copies
 * four named statistics into one row of ResultTable for the chart item. The table item shows the
 * raw rows, with a Warning column marking values outside their thresholds. Both items read the
 * group's data through UseParentData rather than running their own queries.
 */
using System.Data;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring.Monitors;
using Cymevio.Database.Provider;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring
{
    public class MGOraclePerformance : MonitorGroup
    {
        /// <summary>
        /// Set while GetMonitorData runs; a call that arrives meanwhile gets the last ResultTable
        /// instead of starting a second query.
        /// </summary>
        bool inUse = false;
        public MGOraclePerformance()
        {
            Name = "PerformanceCounters";
            Title = "Performance Counters";
            UseGroupasItem = false;
            Live = true;
            // The item is built with this group as its parent, and UseParentData below makes it
            // take the group's tables.
            var chartItem = new MonitorItem(this);
            Items.Add(chartItem);
            chartItem.Name = "PerformanceCounters";
            chartItem.Title = "Performance Counters";
            chartItem.UseResultTable = true;
            chartItem.Live = true;
            chartItem.AggregateResult = false;
            chartItem.Function = "";
            chartItem.ColumnName = "";
            chartItem.DataQuery = "";
            chartItem.UseParentData = true;
            chartItem.DataManager = DataManager;
            chartItem.AddSeriesFromColumns = false;
            // Each series name is both a ResultTable column and a NAME value in the query result,
            // which is how GetMonitorData copies values into it.
            ChartHelper.AddSerie("Buffer cache hit ratio (95+)", chartItem, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            ChartHelper.AddSerie("Parse to execute ratio (<0.3)", chartItem, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            ChartHelper.AddSerie("Parse CPU to total CPU ratio (<30)", chartItem, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            ChartHelper.AddSerie("Shared pool free (~0)", chartItem, System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line);
            // Columns are typed double, so each VALUE copied in is converted to double when stored
            // in the row.
            ResultTable.Columns.Add("Buffer cache hit ratio (95+)", typeof(double));
            ResultTable.Columns.Add("Parse to execute ratio (<0.3)", typeof(double));
            ResultTable.Columns.Add("Parse CPU to total CPU ratio (<30)", typeof(double));
            ResultTable.Columns.Add("Shared pool free (~0)", typeof(double));

            // table
            var item = new MonitorItem(this);
            item.Title = "Performance Counters";
            item.Live = true;
            item.Visualize = MonitorItem.VisualizeStyle.Table;
            item.UseResultTable = true;
            item.AggregateResult = false;
            item.Function = "";
            item.ColumnName = "";
            item.DataQuery = "";
            item.UseParentData = true;
            item.UseOriginalResult = true;
            item.DataManager = DataManager;
            item.AddSeriesFromColumns = false;
            Items.Add(item);
        }

        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            if (inUse)
            {
                return ResultTable;
            }
            string query = ResHelper.GetResource("Oracle_System_Statistics");
            try
            {
                inUse = true;
                // Emptied first so each poll leaves just the new row for the chart.
                ResultTable.Clear();
                OriginalResultTable = provider.ExecuteSelect(query);
                // One ResultTable row is added per item with series, so each poll yields the one
                // row of the chart item.
                foreach (MonitorItem item in Items)
                {
                    if (item.Series.Count == 0)
                        continue;
                    var row = ResultTable.NewRow();
                    ResultTable.Rows.Add(row);
                    foreach (var serie in item.Series)
                    {
                        // Rows whose NAME equals the series name, ignoring case; with several
                        // matches the last VALUE wins, with none the cell stays DBNull.
                        var queryRows = from r in OriginalResultTable.Rows.OfType<DataRow>() where r["NAME"].ToString().Equals(serie.YValueMembers, System.StringComparison.OrdinalIgnoreCase) select r;
                        foreach (var r in queryRows)
                        {
                            row[serie.YValueMembers] = r["VALUE"];
                        }
                    }

                }
                // colorize the warnings
                OriginalResultTable.Columns.Add("Warning").SetOrdinal(0);
                // OriginalResultTable is a new table from each ExecuteSelect, so adding the
                // Warning column does not collide with last poll's. Example: a buffer cache hit
                // ratio of 93.5 is below 95 and gets Low, while 97 gets an empty string.
                var dr = GetInfoValue(OriginalResultTable, "Buffer cache hit ratio (95+)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) < 95 ? "Low" : "";
                dr = GetInfoValue(OriginalResultTable, "CPU Parse Overhead (~0)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) > 0.2 ? "High" : "";
                dr = GetInfoValue(OriginalResultTable, "Parse CPU to total CPU ratio (<30)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) > 30 ? "High" : "";
                dr = GetInfoValue(OriginalResultTable, "Parse to execute ratio (<0.3)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) > 0.3 ? "High" : "";
                dr = GetInfoValue(OriginalResultTable, "Short/Total Table Scans (99+)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) < 95 ? "Low" : "";
                dr = GetInfoValue(OriginalResultTable, "Shared pool free (~0)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) < 20 ? "Low" : "";
                dr = GetInfoValue(OriginalResultTable, "Immediate Latch Gets (95+)");
                if (dr != null)
                    dr["Warning"] = double.Parse(dr["VALUE"].ToString()) < 95 ? "Low" : "";
                
            }
            finally
            {
                // Reset even when the query or a parse throws, so the next poll runs the query
                // again.
                inUse = false ;
            }
            return ResultTable;
        }

        /// <summary>
        /// Returns the first row whose NAME matches ignoring case. It returns null when no row
        /// matches or that row's VALUE is DBNull, which lets each caller skip the parse.
        /// </summary>
        DataRow GetInfoValue(DataTable table, string name)
        {
            var queryRows = from r in table.Rows.OfType<DataRow>() where r["NAME"].ToString().Equals(name, System.StringComparison.OrdinalIgnoreCase) select r;
            foreach (var r in queryRows)
            {
                return r["VALUE"] == System.DBNull.Value ? null : r;
            }
            return null;
        }
    }
}
