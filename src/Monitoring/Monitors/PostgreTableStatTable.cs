using System.Linq;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors
{
    public class PostgreTableStatTable:MonitorItem
    {
        bool inUse = false;
        public PostgreTableStatTable()
        {
            Name = "Table Statistics";
            Title = "Table Statistics";
            Visualize = VisualizeStyle.Table;
            Live = true;
        }

        /// <summary>
        /// Returns every row of pg_stat_all_tables without filtering, so the table ignores the
        /// table parameter.
        /// </summary>
        public override DataTable GetMonitorData(DatabaseProvider provider)
        {
            inUse = true;
            string query = "select * from pg_stat_all_tables";
            ResultTable = provider.ExecuteSelect(query);
            
            inUse = false;
          
            return ResultTable;
        }


    }
}
