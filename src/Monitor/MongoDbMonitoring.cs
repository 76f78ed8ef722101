/*
 * Builds the MongoDB monitor layout from four groups: memory, network, operation counters, and
 * connections with index counters. Each group holds live chart items that poll a serverStatus
 * command. Every builder method creates its group, adds it to Items at once and then fills it. So
 * the constructor's call order is the order the groups appear, and their return values are not
 * needed. Each item names its result table, leaves out _id and _parentid, and charts only the
 * series added through ChartHelper.
 */
using Cymevio.Database.Provider;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring;
using System.Windows.Forms.DataVisualization.Charting;

namespace Cymevio.Database.Monitor
{

    public class MongoDbMonitoring : MonitorDataContainer
    {
        public MongoDbMonitoring()
        {
            // Engine tag used by DatabaseMonitor.GetMonitorContainer to pick this container for
            // MongoDB providers.
            DbEngine = ProviderType.MongoDB;
            // Return values are dropped because each method has already added its group to Items;
            // adding them here too would list every group twice.
            GetMemoryStatus();
            GetNetworkStatus();
            GetOpCountersStatus();
            GetConnectionIndexStatus();
        }
        MonitorGroup GetMemoryStatus()
        {
            var mongoGroup = new MonitorGroup();
            // The group is added before it is filled; Items holds the reference, so the item added
            // below still shows in it.
            Items.Add(mongoGroup);
            mongoGroup.Name = "Memory";
            #region Memory Status
            var memorystat = new MonitorItem();
            memorystat.Name = "Memory Status";
            memorystat.Title = "Memory Status";

            mongoGroup.Items.Add(memorystat);
            memorystat.Live = true;
            memorystat.Visualize = MonitorItem.VisualizeStyle.Chart;
            memorystat.TableName = "serverStatus_mem";
            // Asks serverStatus for its mem section; the resident, virtual and mapped series below
            // read fields of that section.
            memorystat.DataQuery = "db.serverStatus({mem:1})";
            memorystat.OmitFields = "_id,_parentid";
            // Turned off so only the series added by name below are charted, not one per returned
            // column.
            memorystat.AddSeriesFromColumns = false;
            ChartHelper.AddSerie("resident", memorystat);
            ChartHelper.AddSerie("virtual", memorystat);
            ChartHelper.AddSerie("mapped", memorystat);


            #endregion

            return mongoGroup;
        }
        MonitorGroup GetNetworkStatus()
        {
            var mongoGroup = new MonitorGroup();
            Items.Add(mongoGroup);
            mongoGroup.Name = "Network";
          
            #region Network Status
            var networkstat = new MonitorItem();
            networkstat.Name = "Network Status";
            networkstat.Title = "Network Status";

            mongoGroup.Items.Add(networkstat);
            networkstat.Live = true;
            networkstat.Visualize = MonitorItem.VisualizeStyle.Chart;
            networkstat.TableName = "serverStatus_network";
            // The projection switches network on and the other listed sections off, so the result
            // carries the bytesIn and bytesOut counters.
            networkstat.DataQuery = "db.serverStatus( {mem:0, network:1, repl: 0, opcounters:0, indexCounters:0, locks: 0, globalLock:0, metrics:0, workingSet:0 } )";
            networkstat.OmitFields = "_id,_parentid";
            networkstat.AddSeriesFromColumns = false;
            ChartHelper.AddSerie("bytesIn", networkstat);
            ChartHelper.AddSerie("bytesOut",networkstat);


            #endregion
            return mongoGroup;

        }
        MonitorGroup GetOpCountersStatus()
        {
            var mongoGroup = new MonitorGroup();
            Items.Add(mongoGroup);
            mongoGroup.Name = "Operation";

          
            #region OpCounters Status
            var stat = new MonitorItem();
            stat.Name = "opcounters";
            stat.Title = "Operation Status";

            mongoGroup.Items.Add(stat);
            stat.Live = true;
            stat.Visualize = MonitorItem.VisualizeStyle.Chart;
            stat.TableName = "serverStatus_opcounters";
            // opcounters is not named in the projection, unlike the sections set to 0, so it stays
            // in the result for the four counter series.
            stat.DataQuery = "db.serverStatus( { mem:0, network:0, repl:0, indexCounters:0, locks: 0, globalLock:0, metrics:0, workingSet:0 } )";
            stat.OmitFields = "_id,_parentid";
            stat.AddSeriesFromColumns = false;
            ChartHelper.AddSerie("insert", stat);
            ChartHelper.AddSerie("update", stat);
            ChartHelper.AddSerie("query", stat);
            ChartHelper.AddSerie("delete", stat);

            // Rebinding stat does not touch the first item, which the group already holds.
            stat = new MonitorItem();
            stat.Name = "opcountersRepl";
            stat.Title = "Operation Replica Status";

            mongoGroup.Items.Add(stat);
            stat.Live = true;
            stat.Visualize =MonitorItem.VisualizeStyle.Chart;
            stat.TableName = "serverStatus_opcountersRepl";
            // Same four counter series as above, but with repl:1 so the replication section is
            // included, stored under serverStatus_opcountersRepl.
            stat.DataQuery = "db.serverStatus( { mem:0, network:0, repl:1, indexCounters:0, locks: 0, globalLock:0, metrics:0, workingSet:0 } )";
            stat.OmitFields = "_id,_parentid";
            stat.AddSeriesFromColumns = false;

            ChartHelper.AddSerie("insert", stat);
            ChartHelper.AddSerie("update", stat);
            ChartHelper.AddSerie("query", stat);
            ChartHelper.AddSerie("delete", stat);
            #endregion
            return mongoGroup;

        }
        MonitorGroup GetConnectionIndexStatus()
        {
            var mongoGroup = new MonitorGroup();
            Items.Add(mongoGroup);
            mongoGroup.Name = "Connection&&Index";
          
           
                #region Connections Status
                var stat = new MonitorItem();
                stat.Name  = "Connections Status";
                stat.Title = "Connections Status";

                mongoGroup.Items.Add(stat);
                stat.Live = true;
                stat.Visualize = MonitorItem.VisualizeStyle.Chart;
                stat.TableName = "serverStatus_connections";
                // connections:1 keeps the connection counts that the current, available and
                // totalCreated series read.
                stat.DataQuery = "db.serverStatus( { repl: 0, connections: 1, locks: 0, mem:0 } )";
                stat.OmitFields = "_id,_parentid";
                stat.AddSeriesFromColumns = false;
                ChartHelper.AddSerie("current", stat);
                ChartHelper.AddSerie("available", stat);
                ChartHelper.AddSerie("totalCreated", stat);
            
            #endregion

                #region Index Status
                stat = new MonitorItem();
                // Adding it before setting its fields has the same effect as adding it after,
                // since the group stores the reference.
                mongoGroup.Items.Add(stat);
                stat.Name = "Index Status";
                stat.Title = "Index Status";
                stat.Live = true;
                stat.Visualize = MonitorItem.VisualizeStyle.Chart;
                stat.TableName = "serverStatus_indexCounters";
                stat.DataQuery = "db.serverStatus( { mem:0, repl: 0, indexCounters: 1, locks: 0, globalLock:0, metrics:0, workingSet:0 } )";
                stat.OmitFields = "_id,_parentid";
                stat.AddSeriesFromColumns = false;
                ChartHelper.AddSerie("accesses", stat);
                ChartHelper.AddSerie("hits", stat);
                ChartHelper.AddSerie("misses", stat);
                #endregion
            return mongoGroup;
        }
    }
}
