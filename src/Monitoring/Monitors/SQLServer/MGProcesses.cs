/*
 * Sets up a group named and titled Processes, holding one WhoIsActiveSQLServer item.
 */
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class MGProcesses : MonitorGroup
    {
        public MGProcesses() : base()
        {
            Name = "Processes";
            Title = "Processes";
            this.Items.Add(new WhoIsActiveSQLServer());
        }
    }
}
