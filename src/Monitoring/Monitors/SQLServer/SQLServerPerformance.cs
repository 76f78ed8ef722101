/*
 * Samples SQL Server performance counters on each refresh and feeds two items: a line chart of
 * four counters and a table of every sampled counter. GetMonitorData runs the sampling batch and
 * keeps its raw rows in OriginalResultTable. It then copies the charted counters into ResultTable,
 * whose columns are created in the constructor. Both items set UseParentData, so
 * DataManager.GetData calls this group's GetMonitorData for either one. The table item also sets
 * UseOriginalResult and gets the raw rows instead.
 */
using System;
using System.Data;
using Cymevio.Database.Monitor;
using System.Windows.Forms.DataVisualization.Charting;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class SQLServerPerformance : MonitorGroup
    {
        /// <summary>
        /// Set while GetMonitorData runs and reset in its finally block, so a failed query does not
        /// leave later calls stuck returning the old table.
        /// </summary>
        private bool inUse=false;

        /// <summary>
        /// Takes two snapshots of the bulk-count counters one second apart and returns each listed
        /// counter's rate per second, computed as 1000 × (current − baseline) / elapsed ms and
        /// rounded to 2 places. A rise of 500 over 1000 ms gives 500. Rates of zero are filtered
        /// out, so a counter that did not move is missing from the result and its chart cell stays
        /// DBNull for that refresh. Every call blocks for at least the one-second WAITFOR.
        /// </summary>
        private string SelectCommand = @"
 DECLARE @PERF_COUNTER_BULK_COUNT INT 
SELECT @PERF_COUNTER_BULK_COUNT = 272696576 

--Holds initial state 
DECLARE @baseline TABLE 
   ( 
      object_name NVARCHAR(256) , 
      counter_name NVARCHAR(256) , 
      instance_name NVARCHAR(256) , 
      cntr_value BIGINT , 
      cntr_type INT , 
      time DATETIME DEFAULT ( GETDATE() ) 
   ) 
   
DECLARE @current TABLE 
   ( 
      object_name NVARCHAR(256) , 
      counter_name NVARCHAR(256) , 
      instance_name NVARCHAR(256) , 
      cntr_value BIGINT , 
      cntr_type INT , 
      time DATETIME DEFAULT ( GETDATE() ) 
   ) 

--capture the initial state of bulk counters 
INSERT INTO @baseline 
   ( object_name , 
     counter_name , 
     instance_name , 
     cntr_value , 
     cntr_type 
   ) 
   SELECT object_name , 
          counter_name , 
          instance_name , 
          cntr_value , 
          cntr_type 
   FROM sys.dm_os_performance_counters AS dopc 
   WHERE cntr_type = @PERF_COUNTER_BULK_COUNT 

WAITFOR DELAY '00:00:01' --the code will work regardless of delay chosen

--get the followon state of the counters 
INSERT INTO @current 
   ( object_name , 
     counter_name , 
     instance_name , 
     cntr_value , 
     cntr_type 
   ) 
   SELECT object_name , 
          counter_name , 
          instance_name , 
          cntr_value , 
          cntr_type 
   FROM sys.dm_os_performance_counters AS dopc 
   WHERE cntr_type = @PERF_COUNTER_BULK_COUNT 

SELECT --dopc.object_name , 
       dopc.instance_name , 
       ltrim(rtrim(dopc.counter_name)) as counter_name, 
       --ms to second conversion factor 
       ROUND(1000 * 
       --current value less the previous value 
   ( ( dopc.cntr_value - prev_dopc.cntr_value ) 
       --divided by the number of milliseconds that pass 
       --casted as float to get fractional results. Float 
       --lets really big or really small numbers to work 
       / CAST(DATEDIFF(ms, prev_dopc.time, dopc.time) AS FLOAT) ), 2)
                                                 AS cntr_value 
       --simply join on the names of the counters 
FROM @current AS dopc 
     JOIN @baseline AS prev_dopc ON prev_dopc. object_name = 
dopc. object_name 
                       AND prev_dopc.instance_name = dopc.instance_name
                       AND prev_dopc.counter_name = dopc.counter_name 
WHERE dopc.cntr_type = @PERF_COUNTER_BULK_COUNT 
      AND 1000 * ( ( dopc.cntr_value - prev_dopc.cntr_value ) 
                   /  CAST( DATEDIFF(ms, prev_dopc. time, dopc. time)  AS FLOAT) ) 
 /* default to only showing non-zero values */ <> 0 
 and ltrim(rtrim(dopc.counter_name)) in (
 'Connection Reset/sec',
'Logins/sec',
'Total Latch Wait Time (ms)',
'Lock Requests/sec',
'Lock Timeouts/sec',
'Lock Wait Time (ms)',
'Lock Waits/sec',
'Lock Requests/sec',
'Errors/sec',
'Batch Requests/sec',
'SQL Compilations/sec',
'Log Bytes Flushed/sec',
'Log Flush Waits/sec',
'Log Flushes/sec',
'Range Scans/sec',
'Index Searches/sec',
'Full Scans/sec'
 )
ORDER BY dopc.instance_name, dopc.counter_name --, dopc.object_name
   ";

        public SQLServerPerformance()
        {
            Name = "Performance Counters";
            Title = "Performance Counters";
            UseGroupasItem = false;
            Live = true;

            //PERFMON COUNTERS IN CHAIRT series
            MonitorItem item = new MonitorItem(this);
            Items.Add(item);
            item.Name = "Performance Counters";
            item.Title = "Performance Counters";
            item.UseResultTable = true;
            item.Live = true;
            item.AggregateResult = false;
            item.Function = "";
            item.ColumnName = "";
            item.DataQuery = "";
            item.UseParentData = true;
            item.DataManager = this.DataManager;
            item.AddSeriesFromColumns = false;
            // GetMonitorData looks series up by YValueMembers and writes into the ResultTable
            // column of that name. The four columns added below must therefore match the names
            // these series end up with.
            ChartHelper.AddSerie("Batch Requests/sec", item, SeriesChartType.Line);
            ChartHelper.AddSerie("Full Scans/sec", item, SeriesChartType.Line);
            ChartHelper.AddSerie("SQL Compilations/sec", item, SeriesChartType.Line);
            ChartHelper.AddSerie("Total Latch Wait Time (ms)", item, SeriesChartType.Line);

            // The columns are doubles to hold the query's rounded float rates.
            ResultTable.Columns.Add("Batch Requests/sec", typeof(double));
            ResultTable.Columns.Add("Full Scans/sec", typeof(double));
            ResultTable.Columns.Add("SQL Compilations/sec", typeof(double));
            ResultTable.Columns.Add("Total Latch Wait Time (ms)", typeof(double));


            //PERFMON COUNTERS IN TABLE
            MonitorItem item2 = new MonitorItem(this);
            item2.Title = "Performance Counters";
            item2.Live = true;
            item2.Visualize = VisualizeStyle.Table;
            item2.UseResultTable = true;
            item2.AggregateResult = false;
            item2.Function = "";
            item2.ColumnName = "";
            item2.DataQuery = "";
            item2.UseParentData = true;
            // With this set, DataManager hands this item OriginalResultTable, which holds every
            // nonzero listed counter row from the query rather than only the four charted columns.
            item2.UseOriginalResult = true;
            item2.DataManager = this.DataManager;
            item2.AddSeriesFromColumns = false;
            Items.Add(item2);

       
        }
    
        public override DataTable GetMonitorData(Cymevio.Database.Provider.DatabaseProvider provider)
        {
            // A call that arrives while another is running gets ResultTable as it currently
            // stands, which may be cleared or only partly filled.
            if (inUse)
            {
                return ResultTable;
            }
         
               try
                {
                    inUse = true;
                    // Clear drops the previous sample's rows but keeps the columns created in the
                    // constructor.
                    ResultTable.Clear();
                    OriginalResultTable = provider.ExecuteSelect(SelectCommand);
                    DataRow row;
                    foreach (MonitorItem item in Items)
                    {                        
                        // Adds one row per item that has series to fill it, so the table item
                        // adds none.
                        if (item.Series.Count == 0)
                            continue;
                        row = ResultTable.NewRow();
                        ResultTable.Rows.Add(row);
                        //adds only to the series on the charts
                        foreach (Series serie in item.Series)
                        {
                            foreach (DataRow r in OriginalResultTable.Rows)
                            {
                                // counter_name is compared ignoring case. When a counter appears
                                // under several instance_name values, each match overwrites the
                                // cell, so the last instance in the query's order wins.
                                if (r["counter_name"].ToString().Equals(serie.YValueMembers, StringComparison.OrdinalIgnoreCase))
                                {
                                    row[serie.YValueMembers] = r["cntr_value"];
                                }
                            }
                        }
                        
                       
                    }
                }
                finally
                {
                    inUse = false;
                }
            // Holds one row per item that has series; with the two items built here that is a
            // single row.
            return ResultTable;
        }
    }
}
