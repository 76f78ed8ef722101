/*
 * Groups two SQL Server items under the CPU Usage heading, a CPU session item first and a current
 * sessions item second.
 */
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class SQLServerCPUUsage : MonitorGroup
    {

        public SQLServerCPUUsage()
        {
            Name = "CPU Usage";
            Title = "CPU Usage";
            Items.Add(new CPUSessionSQLServer());
            Items.Add(new SessionsCurrentSQLServer());
        }
    }
}
