/*
 * Declares start, stop and work operations that monitor items implement.
 */
using Cymevio.Database.Provider;
using Cymevio.Database.Monitoring;
namespace Cymevio.Database.Monitor
{
    public interface IMonitorItem
    {
        void Start();
        void Stop();
        void DoWork();
    }
}
