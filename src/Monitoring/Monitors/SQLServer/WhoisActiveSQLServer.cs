using System.Data;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using System.Data.Common;
using System.Windows.Forms.DataVisualization.Charting;
using DevComponents.DotNetBar;
using Cymevio.Database.Logic;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public partial class WhoIsActiveSQLServer:MonitorItem
    {
        /// <summary>
        /// Holds no table until one is assigned elsewhere; GetMonitorData clears it before every
        /// query.
        /// </summary>
        DataTable result;
        string whoisActive;
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            result.Clear();
            // The provider returns a fresh table, and that table, not the cleared field, is what
            // the caller gets.
            DataTable ds = provider.ExecuteSelect(whoisActive);
            return ds;
        }
    }
}
