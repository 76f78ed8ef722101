using Cymevio.Database.Monitor;

namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    /// <summary>
    /// The expensive queries and procedures of the plan cache and the I/O of the database files.
    /// </summary>
    public class SQLServerHistory : MonitorGroup
    {
        public SQLServerHistory()
        {
            Name = "History";
            Title = "History";
            Items.Add(new ExpensiveQueriesSQLServer());
            Items.Add(new ExpensiveStoredProcSQLServer());
            Items.Add(new DatabaseFilesSQLServer());
        }
    }
}
