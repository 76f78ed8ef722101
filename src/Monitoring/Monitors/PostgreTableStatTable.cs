/*
 * Shows all rows of pg_stat_all_tables as a table on each poll. Unlike the chart item, it takes no
 * table parameter and does no subtraction, so the values are the raw cumulative counters.
 */
using System.Collections.Generic;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data;

namespace Cymevio.Database.Monitoring.Monitors
{
    public partial class PostgreTableStatTable : MonitorItem
    {
        bool inUse;

        public PostgreTableStatTable()
        {
            Name = "Table Statistics";
            Title = "Table Statistics";
            Live = true;
            Name = "Table Statistics";
            Live = true;
            AggregateResult = true;
            Visualize = VisualizeStyle.Table;
            Function = "";
            ColumnName = "";
            QueryCommand = "";
            ParameterQuery = "";
            ParameterName = "Table";
            UseParameter = false;
            AddSeriesFromColumns = false;
            UseOriginalResult = false;
        }

        public override System.Collections.Generic.List<string> GetParametersData()
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            DataTable resTable = Provider.ExecuteSelect(ParameterQuery);
            foreach (DataRow row in resTable.Rows)
            {
                result.Add(row[0].ToString());
            }
            return result;
        }

        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            // string.Format with no arguments returns the text unchanged.
            string query = string.Format(@"
            select  * from pg_stat_all_tables");
            inUse = true;
            // ResultTable is replaced by the new result each poll, not cleared and refilled.
            ResultTable = provider.ExecuteSelect(query);

            return ResultTable;
        }
    }
}
