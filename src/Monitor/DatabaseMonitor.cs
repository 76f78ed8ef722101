/*
 * Holds one monitor container per database engine and finds the one for a provider type.
 * InitMonitors appends six engine containers, and GetMonitorContainer scans them in that order,
 * returning the first whose DbEngine matches.
 */
using System.Collections.Generic;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Provider;



namespace Cymevio.Database.Monitor
{
    public class DatabaseMonitor
    {
        private List<MonitorDataContainer> _Monitors = new List<MonitorDataContainer>();
        

        public DatabaseMonitor()
        {
            
        }
        public void InitMonitors()
        {
            Monitors.Add(new MySQLMonitoring());
            Monitors.Add(new OracleMonitoring());
            Monitors.Add(new PostgreSQLMonitorData());
            Monitors.Add(new SQLServerMonitorContainer());
            Monitors.Add(new FirebirdMonitor());
            Monitors.Add(new MongoDbMonitoring());
        
        }
        #region Properties

        public List<MonitorDataContainer> Monitors
        {
            get { return _Monitors; }
            set { _Monitors = value; }
        }
        #endregion
        public MonitorDataContainer GetMonitorContainer(ProviderType pt)
        {
            foreach (var m in Monitors)
            {
                if (m.DbEngine == pt)
                    return m;
            }
            // On no match, including before InitMonitors has run, a new container is returned
            // rather than null; it is not stored in Monitors.
            return new MonitorDataContainer();
        }
    }
}
