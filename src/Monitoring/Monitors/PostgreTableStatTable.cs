using System.Linq;
using Cymevio.Database.Provider;
using System.Data;
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors
{
    public partial class PostgreTableStatTable:MonitorItem
    {
    }
}
