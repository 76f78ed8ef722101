/*
 * Configures a live, aggregated monitor that sums read counts per database name.
 */
using Cymevio.Database.Monitor;
namespace Cymevio.Database.Monitoring.Monitors.SQLServer
{
    public class ReadsSQLServer : MonitorItem
    {
        public ReadsSQLServer()
        {
            this.Title = "Number Of Reads";
            this.Live = true;
            this.AggregateResult = true;
            this.Function = "SUM";
            this.ColumnName = "dbname";
            this.ValueColumnName = "NumberOfReads";
            // sys.dm_io_virtual_file_stats returns one row per file, and GROUP BY folds them into
            // one row per database. The aliases dbname and NumberOfReads must match ColumnName and
            // ValueColumnName.
            this.DataQuery = " SELECT name AS 'dbname', "+
		                    "  SUM(num_of_reads) AS 'NumberOfReads' "+
		                    " FROM sys.dm_io_virtual_file_stats(NULL, NULL) I "+
		                    "   INNER JOIN sys.databases D "+
		                    "         ON I.database_id = d.database_id " +
		                    " GROUP BY name ORDER BY 'NumberOfReads' DESC "; 
        }
    }
}
