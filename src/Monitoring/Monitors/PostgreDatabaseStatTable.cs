/*
 * Shows every row of pg_stat_database as a table on each poll, with no parameter filtering or
 * delta calculation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;


namespace Cymevio.Database.Monitoring.Monitors
{
    public partial class PostgreDatabaseStatTable : MonitorItem
    {
        private bool inUse = false;
        public PostgreDatabaseStatTable()
        {
            Name = "Database Statistics";
            Title = "Database Statistics";
            Live = true;
            Name = "Database Statistics";
            Live = true;
            Visualize = VisualizeStyle.Table;
            AggregateResult = true;
            Function = "";
            ColumnName = "";
            AddSeriesFromColumns = false;
            // GetParametersData returns the first column of each row of this query.
            ParameterQuery = "select * from pg_stat_database";
        }

        public override List<string> GetParametersData()
        {
            List<string> result = new List<string>();
            DataTable resTable = this.Provider.ExecuteSelect(ParameterQuery);
            foreach (DataRow row in resTable.Rows)
            {
                result.Add(row[0].ToString());
            }

            return result;
        }

        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            // DataQuery is reset on every poll, overwriting any value set from outside.
            DataQuery = "select * from pg_stat_database";
            try
            {
                inUse = true;
                // The old ResultTable is cleared, then replaced by the query result, so afterwards
                // ResultTable and OriginalResultTable are the same object.
                ResultTable.Clear();
                OriginalResultTable = provider.ExecuteSelect(DataQuery);        
                ResultTable = OriginalResultTable;
            }
            finally
            {
                // inUse is cleared even if the query throws.
                inUse = false;
            }
           

            return ResultTable;
        }

    }
}
