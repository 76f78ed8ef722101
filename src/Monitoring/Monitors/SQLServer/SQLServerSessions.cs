/*
 * Defines the Sessions monitor group. Its constructor sets the name and title and adds three
 * session monitor items in a fixed order.
 */
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class SQLServerSessions : MonitorGroup
    {
        public SQLServerSessions()
        {
            this.Name = "Sessions";
            this.Title = "Sessions";            
            Items.Add(new SessionsCurrentSQLServer());
            Items.Add(new SessionsSQLServer());            
            Items.Add(new InactiveSessionsSQLServer());
        }
    }
}
