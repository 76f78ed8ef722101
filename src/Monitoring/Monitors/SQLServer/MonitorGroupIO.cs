/*
 * Groups the SQL Server reads item and writes item, in that order, under the Read&Write Monitor
 * group name.
 */
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class MonitorGroupIO : MonitorGroup
    {
        public MonitorGroupIO()
            : base()
        {
            Name = "Read&Write Monitor";
            Title = "Total Read&Write";

            Items.Add(new ReadsSQLServer());
            Items.Add(new WritesSQLServer());
        }
    }
}
