/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using Cymevio.Database.Provider;
using Cymevio.Database.Logic.Win;
using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.MData
{
    public class BaseMonitorData
    {
        public BaseMonitorData()
        {
        }
    }
}
