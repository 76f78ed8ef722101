/*
 * Configures a live, aggregated monitor that sums write counts per database name.
 */
using Cymevio.Database.Monitor;
namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class WritesSQLServer : MonitorItem
    {
        public WritesSQLServer()
        {
            this.Title = "Number Of Writes";
            this.Live = true;
            this.AggregateResult = true;
            this.Function = "SUM";
            this.ColumnName = "dbname";
            this.ValueColumnName = "NumberOfWrites";
            // The counters are cumulative since the SQL Server instance started, and files are
            // summed per database. The aliases dbname and NumberOfWrites must match ColumnName and
            // ValueColumnName above.
            this.DataQuery = "SELECT name AS 'dbname', \r\n"+
                        "            SUM(num_of_writes) AS 'NumberOfWrites' \r\n" +
                        "            FROM sys.dm_io_virtual_file_stats(NULL, NULL) I \r\n" +
                        "            INNER JOIN sys.databases D \r\n" +
                        "            ON I.database_id = d.database_id \r\n" +
                        "            GROUP BY name ORDER BY 'NumberOfWrites' DESC "; 
        }

    }
}
