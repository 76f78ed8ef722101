/*
 * Charts pg_stat_database counters for one database picked from a parameter list.
 * GetParametersData lists the database names, and GetMonitorData queries the chosen one with
 * columns aliased to the series names. It then turns the counters into changes since the last poll
 * and replaces Buffer with a buffer hit percentage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Database.Provider.Data;
using System.Data;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring.Monitors
{
    public class PostgreDatabaseStatChart:MonitorItem
    {
        bool inUse = false;
        public PostgreDatabaseStatChart()
        {
            Name = "Database Load Statistics";
            Title = "Database Load Statistics";
            Live = true;
            
            Name = "Database Load Statistics";
            Live = true;
            AggregateResult = true;
            Function = "";
            ColumnName = "";
            QueryCommand = "";
            // Only the first column of each row becomes a parameter choice, so the query selects
            // datname alone.
            ParameterQuery = "select datname from pg_stat_database";
            ParameterName = "Database";
            UseParameter = true;
            AddSeriesFromColumns = false;
            UseOriginalResult = false;
            ChartHelper.AddSerie("Connections", this);
            ChartHelper.AddSerie("TX_Commit", this);
            ChartHelper.AddSerie("TX_Rollback", this);
            ChartHelper.AddSerie("Read_Total", this);
            ChartHelper.AddSerie("Buffer", this);
            ChartHelper.AddSerie("Rows_Returned", this);
            ChartHelper.AddSerie("Rows_Fetched", this);
            ChartHelper.AddSerie("Rows_Inserted", this);
            ChartHelper.AddSerie("Rows_Updated", this);
            ChartHelper.AddSerie("Rows_Deleted", this);
        }

        public override List<string> GetParametersData()
        {
            var result = new List<string>();
            // Runs on the Provider property, not on the provider passed to GetMonitorData.
            var table = Provider.ExecuteSelect(ParameterQuery);
            foreach (DataRow row in table.Rows)
            {
                result.Add(row[0].ToString());
            }
            return result;
        }

        public override DataTable GetMonitorData(Cymevio.Database.Provider.DatabaseProvider provider)
        {

            // "" + turns a null parameter into an empty name, and doubling single quotes keeps the
            // value inside the SQL string literal.
            string query = @"
select tup_returned as Rows_Returned, 
tup_fetched as Rows_Fetched, 
tup_inserted as Rows_Inserted, 
tup_updated as Rows_Updated, 
tup_deleted as Rows_deleted,
numbackends as Connections, 
xact_Commit as TX_Commit, 
xact_rollback as TX_Rollback, 
blks_read + blks_hit as Read_Total,
blks_read, 
blks_hit, 
blks_hit as Buffer
from pg_stat_database where datname='" + ("" + CurrentParameterValue).Replace("'", "''") + @"'";
            inUse = true;

            // The counters of the chosen database show the change since the last poll; Connections
            // is a count, not a counter.
            ResultTable = SubtractLastReading(provider.ExecuteSelect(query), "Connections");
            
            // Assumes both columns come back as long; with no matching database the empty table is
            // returned as it is.
            if (ResultTable.Rows.Count == 0)
                return ResultTable;
            var blks_hit = (long)ResultTable.Rows[0]["blks_hit"];
            var blks_read = (long)ResultTable.Rows[0]["blks_read"];
            // Buffer becomes the integer hit percentage of the values left after subtraction. For
            // example, blks_hit 900 and blks_read 100 give 90000 / 1000 = 90, and 995 with 5 give
            // 99 because the division truncates. When blks_hit is 0, Buffer keeps the value it
            // already had.
            if (blks_hit > 0)
            {
                ResultTable.Rows[0]["Buffer"] = (blks_hit * 100) / (blks_hit + blks_read);
            }
            
            return ResultTable;
        }
    }
}
