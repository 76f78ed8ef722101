/*
 * Polls the live servers item by item, with no UI. Poll builds an engine's container and connects
 * each item, picking a parameter value where one is needed. It then runs the item's query and
 * checks that the table has columns and, unless series come from columns, a column for every
 * series. Results are keyed as group title, slash, item index, for example Process List/0. The
 * PostgreSQL counter test reuses one provider to check that chart data is the change since the
 * previous call and that polling leaves stats_reset untouched.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using Xunit;

namespace Monitoring.Tests
{
    /// <summary>
    /// Every item of an engine's container gets its table from the server on 127.0.0.1, joined
    /// as the program joins them: DatabaseMonitor, MonitorItem.Connect, DataManager.GetData.
    /// </summary>
    public class ServerMonitorTests
    {
        static Dictionary<string, DataTable> Poll(ConnectionData cd, string parameter = null)
        {
            MonitorDataContainer container = Containers.For(cd.ProviderType);
            // GetMonitorContainer has to hand back the container for the engine that was asked
            // for.
            Assert.Equal(cd.ProviderType, container.DbEngine);
            Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>();
            foreach (MonitorGroup group in container.Items)
            {
                foreach (MonitorItem item in group.Items)
                {
                    item.Connection = cd;
                    // Connect must give a provider, and item.Provider is what GetData uses below.
                    Assert.NotNull(item.Connect());
                    if (item.UseParameter)
                    {
                        List<string> values = item.GetParametersData();
                        // If parameter is null or not in the list, the first value is used. An
                        // empty list makes First throw here.
                        item.CurrentParameterValue = values.Contains(parameter) ? parameter : values.First();
                    }
                    DataTable table = item.DataManager.GetData(item.Provider, item);
                    Assert.True(table.Columns.Count > 0, group.Title + "/" + item.Title + " has no columns");
                    // Items that add series from their columns have no fixed series to check.
                    if (!item.AddSeriesFromColumns)
                    {
                        foreach (var series in item.Series) Assert.True(table.Columns.Contains(series.YValueMembers), item.Title + " lacks " + series.YValueMembers);
                    }
                    // For example, the second item of Database Statistics is stored as Database
                    // Statistics/1.
                    tables[group.Title + "/" + group.Items.IndexOf(item)] = table;
                    // Each item's provider is disposed before the next item connects.
                    item.Provider.Dispose();
                }
            }
            return tables;
        }

        [Fact]
        public void PostgreSQLItemsGetTheirTables()
        {
            var tables = Poll(Servers.PostgreSQL(), "monitor");
            // Every poll here connects to the monitor database, so its count must be at least one.
            Assert.True((double)tables["Process List/0"].Rows[0]["monitor"] >= 1);
            Assert.True(tables["Database Statistics/1"].Rows.Count > 0);
            Assert.Equal(1, tables["Database Statistics/0"].Rows.Count);
        }

        [Fact]
        public void PostgreSQLChartsShowTheChangeSinceTheLastPollAndResetNoCounters()
        {
            MonitorDataContainer container = Containers.For(ProviderType.PostgreSQL);
            MonitorItem databases = container.Items.Single(g => g.Title == "Database Statistics").Items[0];
            databases.Connection = Servers.PostgreSQL();
            DatabaseProvider provider = databases.Connect();
            string resetTime = "select stats_reset from pg_stat_database where datname = 'monitor'";
            object reset = provider.ExecuteSelect(resetTime).Rows[0][0];

            // An empty parameter matches no database, so no rows come back.
            databases.CurrentParameterValue = "";
            Assert.Empty(databases.DataManager.GetData(provider, databases).Rows);
            databases.CurrentParameterValue = "postgres";
            // The first call returns the running total of commits, and the second returns only the
            // change since then, which is smaller.
            long total = (long)databases.DataManager.GetData(provider, databases).Rows[0]["TX_Commit"];
            Assert.True((long)databases.DataManager.GetData(provider, databases).Rows[0]["TX_Commit"] < total);

            // Every group whose title starts with Table returns one row for the single table
            // pg_class.
            foreach (MonitorItem table in container.Items.Where(g => g.Title.StartsWith("Table")).Select(g => g.Items[0]))
            {
                table.CurrentParameterValue = "pg_class";
                Assert.Single(table.DataManager.GetData(provider, table).Rows);
            }
            // An unchanged stats_reset shows that the deltas come from earlier readings, not from
            // resetting server counters.
            Assert.Equal(reset, provider.ExecuteSelect(resetTime).Rows[0][0]);
            provider.Dispose();
        }

        [Fact]
        public void MySqlItemsGetTheirTables()
        {
            var tables = Poll(Servers.MySql);
            Assert.True((double)tables["Process List/0"].Rows[0]["monitor"] >= 1);
            DataTable commands = tables["Command Status/0"];
            // Each command is its own column, and show_status is left out.
            Assert.True(commands.Columns.Contains("select"));
            Assert.False(commands.Columns.Contains("show_status"));
        }

        [Fact]
        public void FirebirdItemsGetTheirTables()
        {
            var tables = Poll(Servers.FireBird);
            // The process list has one column per database, here monitor.fdb with exactly one
            // attachment.
            Assert.Equal(1.0, tables["Process List/0"].Rows[0]["monitor.fdb"]);
            Assert.True((double)tables["Memory Usage/0"].Rows[0]["Attachments"] > 0);
            // No column in any table keeps the MON$ prefix of Firebird's monitoring tables.
            Assert.All(tables.Values.SelectMany(t => t.Columns.Cast<DataColumn>()), c => Assert.DoesNotContain("MON$", c.ColumnName));
        }

        [Fact]
        public void MongoDBItemsGetTheirTables()
        {
            // The MongoDB container yields six items in all.
            Assert.Equal(6, Poll(Servers.MongoDB).Count);
        }
    }
}
