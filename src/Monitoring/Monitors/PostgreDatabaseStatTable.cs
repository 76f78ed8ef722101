using System.Linq;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors
{
    public class PostgreDatabaseStatTable:MonitorItem
    {
        bool inUse = false;
        public PostgreDatabaseStatTable()
        {
            Name = "Database Statistics";
            Title = "Database Statistics";
            Visualize = VisualizeStyle.Table;
            Live = true;
        }

        /// <summary>
        /// Adds the single pg_stat_bgwriter row to the per-database rows, as one more row in the
        /// same table.
        /// </summary>
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            inUse = true;
            string query = "select * from pg_stat_database";
            ResultTable = provider.ExecuteSelect(query);
            string query2 = "select * from pg_stat_bgwriter";
            var resultTable2 = provider.ExecuteSelect(query2);
            inUse = false;
            if (resultTable2.Rows.Count > 0)
            {
                var newRow = ResultTable.NewRow();
                foreach (DataColumn c in resultTable2.Columns)
                {
                    // This assumes ResultTable has a column for each pg_stat_bgwriter column name;
                    // a missing name throws.
                    newRow[c.ColumnName] = resultTable2.Rows[0][c.ColumnName];
                }
                ResultTable.Rows.Add(newRow);
            }
            return ResultTable;
        }


    }
}
