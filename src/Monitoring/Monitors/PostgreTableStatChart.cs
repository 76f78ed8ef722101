/*
 * Charts scan and row activity for one table picked from the names in pg_stat_all_tables. The data
 * query reads sequential and index scans, the rows fetched by each, and inserted, updated and
 * deleted rows, aliased to the seven series names. It returns them after subtracting the last
 * reading.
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
    public class PostgreTableStatChart:MonitorItem
    {
        bool inUse = false;
        public PostgreTableStatChart()
        {
            Name = "Table Load Statistics";
            Title = "Table Load Statistics";
            Live = true;

            Name = "Table Load Statistics";
            Live = true;
            AggregateResult = true;
            Function = "";
            ColumnName = "";
            QueryCommand = "";
            // Only the first column of each row is offered as a choice. relname is not
            // schema-qualified, so same-named tables in two schemas give duplicate entries and
            // both match the data query.
            ParameterQuery = "select relname from pg_stat_all_tables ";
            ParameterName = "Table";
            UseParameter = true;
            AddSeriesFromColumns = false;
            UseOriginalResult = false;
            ChartHelper.AddSerie("Seq_Scan", this);
            ChartHelper.AddSerie("Rows_Fetched_BySeqScan", this);
            ChartHelper.AddSerie("Index_Scan", this);
            ChartHelper.AddSerie("Rows_Fetched_ByIndexScan", this);
            ChartHelper.AddSerie("Rows_Inserted", this);
            ChartHelper.AddSerie("Rows_Updated", this);
            ChartHelper.AddSerie("Rows_Deleted", this);
        }

        public override List<string> GetParametersData()
        {
            var result = new List<string>();
            var table = Provider.ExecuteSelect(ParameterQuery);
            foreach (DataRow row in table.Rows)
            {
                result.Add(row[0].ToString());
            }
            return result;
        }

        public override DataTable GetMonitorData(Cymevio.Database.Provider.DatabaseProvider provider)
        {

            // Aliases must stay equal to the series names above; the parameter's single quotes are
            // doubled to keep it inside the literal.
            string query = @"
select 
seq_scan as Seq_Scan,
seq_tup_read as Rows_Fetched_BySeqScan,
idx_scan as Index_Scan, 
idx_tup_fetch as Rows_Fetched_ByIndexScan, 
n_tup_ins as Rows_Inserted, 
n_tup_upd as Rows_Updated, 
n_tup_del as Rows_Deleted
from pg_stat_all_tables where relname='" + ("" + CurrentParameterValue).Replace("'", "''") + @"'";
            inUse = true;

            // Each poll shows only the activity since the last one, so every chart point is a
            // per-interval delta.
            ResultTable = SubtractLastReading(provider.ExecuteSelect(query));
            
            return ResultTable;
        }
    }
}
