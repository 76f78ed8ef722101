/*
 * Charts block I/O for one table picked from the table names in pg_stat_all_tables. The query
 * reads that table's heap and index block reads and buffer hits from pg_statio_all_tables, aliased
 * to the four series names. It subtracts the last reading before returning.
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
    public class PostgreTableIOStatChart:MonitorItem
    {
        bool inUse = false;
        public PostgreTableIOStatChart()
        {
            Name = "Table Input&Ouput Statistics";
            Title = "Table Input&Ouput Statistics";
            Live = true;

            Name = "Table Input&Ouput Statistics";
            Live = true;
            AggregateResult = true;
            Function = "";
            ColumnName = "";
            QueryCommand = "";
            // relname alone is not unique across schemas, so a chosen name can match more than one
            // row in the data query.
            ParameterQuery = "select relname from pg_stat_all_tables ";
            ParameterName = "Table";
            UseParameter = true;
            AddSeriesFromColumns = false;
            UseOriginalResult = false;
            ChartHelper.AddSerie("Disk_Blocks_Read", this);
            ChartHelper.AddSerie("Buffer_Hits", this);
            ChartHelper.AddSerie("AllIndex_Blocks_Read", this);
            ChartHelper.AddSerie("AllIndex_Buffer_Hit", this);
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

            // Each alias equals a series name added in the constructor, so renaming one means
            // renaming both. Quotes in the table name are doubled, and a null parameter becomes an
            // empty name.
            string query = @"
select 
heap_blks_read As Disk_Blocks_Read,
heap_blks_hit as Buffer_Hits,
idx_blks_read as AllIndex_Blocks_Read,
idx_blks_hit as AllIndex_Buffer_Hit
from pg_statio_all_tables where relname='" + ("" + CurrentParameterValue).Replace("'", "''") + @"'";
            inUse = true;

            // The last reading is subtracted so each chart point covers one poll interval.
            ResultTable = SubtractLastReading(provider.ExecuteSelect(query));
            
            return ResultTable;
        }
    }
}
