/*
 * Runs monitor items from the SQL Server and Oracle containers against canned tables and checks
 * the rows they derive: chart rows built from counters, warning and info texts, per-database
 * counts and per-user sums. Group looks a group up by its title and the tests take items by
 * position. Both a rename and a reordering therefore break them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Monitoring.Monitors;
using Cymevio.Database.Provider;
using Xunit;

namespace Monitoring.Tests
{
    /// <summary>
    /// SQL Server and Oracle can't be had here: their monitors get tables with the real column
    /// names from a provider that the test defines. Groups and items come from the containers, as
    /// the program joins them.
    /// </summary>
    public class OfflineMonitorTests
    {
        /// <summary>
        /// The item keeps the provider, and GetData goes through the item's own DataManager rather
        /// than a new one as in DataManagerTests.
        /// </summary>
        static DataTable Poll(MonitorItem item, TableProvider provider)
        {
            item.Provider = provider;
            return item.DataManager.GetData(provider, item);
        }

        static MonitorGroup Group(ProviderType engine, string title)
        {
            // Single throws when no group, or more than one group, has the title, so a renamed or
            // duplicated group fails the test here.
            return Containers.For(engine).Items.Single(g => g.Title == title);
        }

        [Fact]
        public void AllContainersAreBuiltAndEveryOracleQueryResolves()
        {
            // After InitMonitors, every provider type except None must give at least one group.
            // The two engines checked below must also list their groups in exactly this order.
            DatabaseMonitor monitor = new DatabaseMonitor();
            monitor.InitMonitors();
            foreach (ProviderType type in Enum.GetValues(typeof(ProviderType)).Cast<ProviderType>().Where(t => t != ProviderType.None))
            {
                Assert.NotEmpty(monitor.GetMonitorContainer(type).Items);
            }
            Assert.Equal(new[] { "CPU Usage", "Total Read&Write", "Performance Counters", "Sessions", "Processes", "History" },
                monitor.GetMonitorContainer(ProviderType.SQLServer).Items.Select(g => g.Title));
            Assert.Equal(new[] { "CPU Usage", "Process List", "All Sessions", "Performance Counters", "Waits-Blocks-Locks-Scans", "History1", "History2" },
                monitor.GetMonitorContainer(ProviderType.Oracle).Items.Select(g => g.Title));
            // One table carries every column the Oracle items read, so each item can run.
            // Afterwards Queries must hold 18 query texts, none of them null or empty.
            TableProvider oracle = new TableProvider(ProviderType.Oracle, q => TableProvider.Table("NAME,VALUE,Session,CPU,PercentUsed"));
            foreach (MonitorGroup group in monitor.GetMonitorContainer(ProviderType.Oracle).Items)
            {
                foreach (MonitorItem item in group.Items) Poll(item, oracle);
            }
            Assert.Equal(18, oracle.Queries.Count);
            Assert.All(oracle.Queries, q => Assert.False(string.IsNullOrEmpty(q)));
        }

        [Fact]
        public void SQLServerPerformanceFillsTheChartRowAndKeepsTheCounterRows()
        {
            MonitorGroup group = Group(ProviderType.SQLServer, "Performance Counters");
            // Both rows have an empty instance_name. The chart item folds them into one row with a
            // column per counter, and a counter missing from the input, such as Full Scans/sec,
            // stays DBNull. The second item returns both counter rows as they are.
            TableProvider provider = new TableProvider(ProviderType.SQLServer, q => TableProvider.Table("instance_name,counter_name,cntr_value",
                new object[] { "", "Batch Requests/sec", "12.5" }, new object[] { "", "Logins/sec", "2" }));
            DataTable chart = Poll(group.Items[0], provider);
            Assert.Single(chart.Rows);
            Assert.Equal(12.5, chart.Rows[0]["Batch Requests/sec"]);
            Assert.Equal(DBNull.Value, chart.Rows[0]["Full Scans/sec"]);
            Assert.Equal(2, Poll(group.Items[1], provider).Rows.Count);
        }

        [Fact]
        public void CPUSessionSQLServerAddsSQLServerAndOthers()
        {
            // Total Time is SQLServer plus Others: 20 + 10 = 30.
            TableProvider provider = new TableProvider(ProviderType.SQLServer, q => TableProvider.Table("record_id,SQLServer,Others", new object[] { 1, 20, 10 }));
            DataTable result = Poll(Group(ProviderType.SQLServer, "CPU Usage").Items[0], provider);
            Assert.Equal(30.0, result.Rows[0]["Total Time"]);
        }

        [Fact]
        public void SQLServerTablesFlagDelaysAndEmptyResults()
        {
            // An io_ms of 3500 gets the Info text "High IO delay:3500", while 10 leaves Info as
            // DBNull.
            DataTable files = Poll(Group(ProviderType.SQLServer, "History").Items[2], new TableProvider(ProviderType.SQLServer, q => TableProvider.Table("DB,io_ms", new object[] { "a", 3500 }, new object[] { "b", 10 })));
            Assert.Equal("High IO delay:3500", files.Rows[0]["Info"]);
            Assert.Equal(DBNull.Value, files.Rows[1]["Info"]);

            // An empty result still yields one row, whose Info says no inactive session is older
            // than a day.
            DataTable inactive = Poll(Group(ProviderType.SQLServer, "Sessions").Items[2], new TableProvider(ProviderType.SQLServer, q => TableProvider.Table("session_id")));
            Assert.Equal(" No inactive sessions older than 1 day.", inactive.Rows[0]["Info"]);
        }

        [Fact]
        public void SQLServerSessionsAreCountedPerDatabase()
        {
            // Two master rows and one sales row become the counts 2 and 1 in a single row.
            DataTable result = Poll(Group(ProviderType.SQLServer, "Sessions").Items[0], new TableProvider(ProviderType.SQLServer, q => TableProvider.Table("dbname", new object[] { "master" }, new object[] { "master" }, new object[] { "sales" })));
            Assert.Equal(2.0, result.Rows[0]["master"]);
            Assert.Equal(1.0, result.Rows[0]["sales"]);
        }

        [Fact]
        public void OraclePerformanceWarnsAndChartsTheRatios()
        {
            MonitorGroup group = Group(ProviderType.Oracle, "Performance Counters");
            // Each name carries its target in parentheses. 90 against 95+ is flagged Low, 0.1
            // against <0.3 gets an empty string, and the DBNull value leaves Warning as DBNull.
            TableProvider provider = new TableProvider(ProviderType.Oracle, q => TableProvider.Table("NAME,VALUE",
                new object[] { "Buffer cache hit ratio (95+)", "90" }, new object[] { "Parse to execute ratio (<0.3)", "0.1" }, new object[] { "Shared pool free (~0)", DBNull.Value }));
            DataTable chart = Poll(group.Items[0], provider);
            Assert.Single(chart.Rows);
            Assert.Equal(90.0, chart.Rows[0]["Buffer cache hit ratio (95+)"]);
            DataTable table = Poll(group.Items[1], provider);
            Assert.Equal(new object[] { "Low", "", DBNull.Value }, table.Rows.Cast<DataRow>().Select(r => r["Warning"]));
        }

        [Fact]
        public void OracleTablespaceUsageFlagsTheFirstRowOrSaysNoData()
        {
            // OfType with Single requires History2 to hold exactly one item of this type.
            MonitorItem tablespaces = Group(ProviderType.Oracle, "History2").Items.OfType<OracleTablespaceUsage>().Single();
            // A first row at 90 gets "Free space:90", and an empty table still returns one row
            // reading "No Data".
            DataTable full = Poll(tablespaces, new TableProvider(ProviderType.Oracle, q => TableProvider.Table("Tablespace,PercentUsed", new object[] { "USERS", "90" })));
            Assert.Equal("Free space:90", full.Rows[0]["Info"]);
            DataTable empty = Poll(tablespaces, new TableProvider(ProviderType.Oracle, q => TableProvider.Table("Tablespace,PercentUsed")));
            Assert.Equal("No Data", empty.Rows[0]["Info"]);
        }

        [Fact]
        public void OracleCpuIsChartedPerSessionAndPerUser()
        {
            MonitorGroup cpu = Group(ProviderType.Oracle, "CPU Usage");
            // Session names keep their parenthesised numbers, and each becomes its own column in
            // input order.
            DataTable sessions = Poll(cpu.Items[1], new TableProvider(ProviderType.Oracle, q => TableProvider.Table("Session,CPU", new object[] { "SCOTT (12)", "1.5" }, new object[] { "HR (14)", "3" })));
            Assert.Equal(new[] { "SCOTT (12)", "HR (14)" }, sessions.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            // SCOTT's 5 and 7 sum to 12, and the row with no user name adds no column, so only one
            // remains.
            DataTable users = Poll(cpu.Items[0], new TableProvider(ProviderType.Oracle, q => TableProvider.Table("USERNAME,CPU", new object[] { "SCOTT", "5" }, new object[] { "SCOTT", "7" }, new object[] { DBNull.Value, "9" })));
            Assert.Equal(12.0, users.Rows[0]["SCOTT"]);
            Assert.Single(users.Columns);
        }
    }
}
