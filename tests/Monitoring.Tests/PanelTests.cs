/*
 * Drives the monitoring window end to end. Show builds a MonitorContainerControl from a connection
 * and a container and puts it on the form. ClickTile presses one tile and returns the
 * MonitorPanelControl that the click added. The tests then pump the message loop until charts,
 * grids or an item's panel reach the expected state. Tiles follow the order of container.Items, so
 * a tile index is also a group index. The PostgreSQL tests need the local server from Servers,
 * while the SQL Server test gives every item a TableProvider instead.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Monitor;
using Cymevio.Database.Monitoring;
using Cymevio.Database.Provider;
using Cymevio.Framework.Data;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro;
using Xunit;

namespace Monitoring.Tests
{
    /// <summary>
    /// The monitoring panels in a window under Xvfb, started as a tile click starts them. Each test
    /// closes its window, which stops its timers and connections.
    /// </summary>
    public class PanelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own form and Dispose
        /// closes only the window that test opened.
        /// </summary>
        readonly Form form = new Form { Width = 1000, Height = 700 };

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Prepare runs first so that continuations started by the control come back to this thread
        /// while PumpUntil runs. Init gets the connection and container before the control is added
        /// to the form and the form is shown.
        /// </summary>
        MonitorContainerControl Show(ConnectionData cd, MonitorDataContainer container)
        {
            Ui.Prepare();
            MonitorContainerControl control = new MonitorContainerControl();
            control.Init(cd, container);
            form.Controls.Add(control);
            form.Show();
            return control;
        }

        static MonitorPanelControl ClickTile(MonitorContainerControl control, int index)
        {
            // Tiles are the Buttons inside the single MetroTilePanel, in group order. PerformClick
            // raises the same click a user would.
            Button tile = control.Controls.OfType<MetroTilePanel>().Single().Controls.OfType<Button>().ElementAt(index);
            tile.PerformClick();
            // The new panel is found among the MonitorPanelControls of the single PanelEx by
            // matching its tile title to the button text, so two groups with the same title would
            // make Single throw.
            return control.Controls.OfType<PanelEx>().Single().Controls.OfType<MonitorPanelControl>().Single(p => p.TileItem.TitleText == tile.Text);
        }

        static PanelEx ItemPanel(MonitorItem item)
        {
            // An item's Item is a Control holding one PanelEx, whose Text and Controls show either
            // the visualizer or a message.
            return ((Control)item.Item).Controls.OfType<PanelEx>().Single();
        }

        [Fact]
        public void ATileClickFillsTheGroupsChartsAndTables()
        {
            MonitorDataContainer container = Containers.For(ProviderType.PostgreSQL);
            MonitorContainerControl control = Show(Servers.PostgreSQL(), container);
            // One tile per group.
            Assert.Equal(container.Items.Count, control.Controls.OfType<MetroTilePanel>().Single().Controls.Count);

            MonitorPanelControl panel = ClickTile(control, 0);
            MonitorItem chartItem = container.Items[0].Items[0];
            DataGridView grid = panel.Visualizers.OfType<DbTableView>().Single().Controls.OfType<DataGridView>().Single();
            // Waits until both the chart's monitor series and the table grid have data, and fails
            // after the default 30 seconds.
            Ui.PumpUntil(() => chartItem.Series.Any(s => s.YValueMembers == "monitor" && s.Points.Count > 0) && grid.Rows.Count > 0);
            // The point count is taken before a manual DoWork, so the next wait proves that the
            // extra poll appended a point instead of replacing the series.
            int points = chartItem.Series.Single(s => s.YValueMembers == "monitor").Points.Count;
            chartItem.Item.DoWork();
            Ui.PumpUntil(() => chartItem.Series.Single(s => s.YValueMembers == "monitor").Points.Count > points);

            ClickTile(control, 1);
            MonitorItem statistics = container.Items[1].Items[0];
            // The database combo box is the only ComboBox in the item's single Bar.
            ComboBox databases = ((Control)statistics.Item).Controls.OfType<Bar>().Single().Controls.OfType<ComboBox>().Single();
            Assert.Contains("monitor", databases.Items.Cast<string>());
            databases.SelectedItem = "monitor";
            // Choosing in the combo box is what sets CurrentParameterValue.
            Assert.Equal("monitor", statistics.CurrentParameterValue);
            // Stopping and starting again must neither list the databases twice nor lose the
            // choice, which the next two asserts check.
            statistics.Item.Stop();
            statistics.Item.Start();
            Assert.Equal(databases.Items.Cast<string>().Distinct(), databases.Items.Cast<string>());
            Assert.Equal("monitor", databases.SelectedItem);
            statistics.Item.DoWork();
            // Every series, not just one, must get points for the chosen database.
            Ui.PumpUntil(() => statistics.Series.All(s => s.Points.Count > 0));
        }

        [Fact]
        public void TheSQLServerSessionsChartLeavesOutTextColumnsAndGoesOnRefreshing()
        {
            MonitorDataContainer container = Containers.For(ProviderType.SQLServer);
            // Each sessions query answers one row whose Connections value rises by one per call: 3
            // on the first poll and 4 on the second.
            int connections = 3;
            // Queries naming client_net_address get the sessions row, and every other query gets a
            // dbname table with no rows.
            TableProvider provider = new TableProvider(ProviderType.SQLServer, q => q.Contains("client_net_address")
                ? TableProvider.Table("IP,Host,Connections,Program", new object[] { "10.0.0.5", "app01", connections++, "sales" })
                : TableProvider.Table("dbname"));
            // Every item is given the fake provider and marked connected before the tile is
            // clicked.
            foreach (MonitorItem item in container.Items.SelectMany(g => g.Items))
            {
                item.Provider = provider;
                item.Connected = true;
            }
            ConnectionData cd = new ConnectionData { Name = "sql", ProviderType = ProviderType.SQLServer, ConnectionString = "Server=127.0.0.1" };
            // The tile index is the group's index, found by its title.
            int group = container.Items.FindIndex(g => g.Title == "Sessions");
            ClickTile(Show(cd, container), group);

            // Items[1] of the Sessions group is the chart under test.
            MonitorItem sessions = container.Items[group].Items[1];
            // A 10-second limit is enough because the fake answers at once.
            Ui.PumpUntil(() => sessions.Series.Any(s => s.Points.Count == 1), 10);
            sessions.Item.DoWork();
            Ui.PumpUntil(() => sessions.Series.Single().Points.Count == 2, 10);
            // Only Connections becomes a series, because IP, Host and Program hold text.
            Assert.Equal("Connections", sessions.Series.Single().YValueMembers);
            // The values 3 then 4 show that the second poll queried again and appended its value.
            Assert.Equal(new[] { 3.0, 4.0 }, sessions.Series.Single().Points.Select(p => p.YValues[0]));
        }

        [Fact]
        public void TheChartAddsSeriesForNewColumnsAndKeepsTheLastPoints()
        {
            // NumberOfPointsInChart = 2 caps each series at two points, and OmitFields keeps _id
            // out of the series.
            MonitorItem item = new MonitorItem { Live = true, NumberOfPointsInChart = 2, OmitFields = "_id" };
            // Only a is declared in advance, so b has to be added when it first shows up in a
            // result.
            ChartHelper.AddSerie("a", item);
            ChartControl chart = new ChartControl();
            // Results are fed straight to DoWorkCompleted below, so no connection is given.
            chart.Init(null, item);
            for (int i = 1; i <= 3; i++)
            {
                // Row i carries a = i and b = 10i. After three calls with a cap of two, a keeps 2
                // and 3 and b keeps 20 and 30.
                chart.DoWorkCompleted(TableProvider.Table("_id,a,b", new object[] { 7, i, 10 * i }));
            }
            Assert.Equal(new[] { "a", "b" }, item.Series.Select(s => s.YValueMembers));
            Assert.Equal(new[] { 2.0, 3.0 }, item.Series[0].Points.Select(p => p.YValues[0]));
            Assert.Equal(new[] { 20.0, 30.0 }, item.Series[1].Points.Select(p => p.YValues[0]));
        }

        [Fact]
        public void AQueryErrorShowsInTheItemsPanelUntilAGoodResult()
        {
            // A separate connection creates and drops the probe table while the monitor keeps
            // polling it.
            DatabaseProvider setup = ProviderFactory.CreateProvider(ProviderType.PostgreSQL);
            setup.Connect(Servers.PostgreSQL().ConnectionString);
            // Starting without the table makes the first poll fail.
            setup.ExecuteSelect("drop table if exists monitor_probe");
            MonitorItem item = new MonitorItem { Title = "Probe", Live = true, Visualize = MonitorItem.VisualizeStyle.Table, DataQuery = "select * from monitor_probe" };
            MonitorGroup group = new MonitorGroup { Name = "Probe" };
            group.Items.Add(item);
            MonitorDataContainer container = new MonitorDataContainer();
            container.Items.Add(group);

            MonitorPanelControl panel = ClickTile(Show(Servers.PostgreSQL(), container), 0);
            PanelEx itemPanel = ItemPanel(item);
            // The error text, which names the missing table, becomes the item panel's Text, and
            // the panel holds no visualizer.
            Ui.PumpUntil(() => itemPanel.Text.Contains("monitor_probe"));
            Assert.Empty(itemPanel.Controls);

            setup.ExecuteSelect("create table monitor_probe (id int)");
            // Once the table exists, one more poll succeeds and puts the visualizer back into the
            // panel.
            item.Item.DoWork();
            Ui.PumpUntil(() => itemPanel.Controls.Contains(panel.Visualizers.Single()));
            setup.ExecuteSelect("drop table monitor_probe");
            setup.Dispose();
        }

        [Fact]
        public void AWrongPasswordShowsTheConnectionMessage()
        {
            MonitorDataContainer container = Containers.For(ProviderType.PostgreSQL);
            // Same server with a wrong password, so connecting fails on the tile click.
            ConnectionData cd = Servers.PostgreSQL("wrong");
            MonitorPanelControl panel = ClickTile(Show(cd, container), 0);
            MonitorItem item = container.Items[0].Items[0];
            // The failure message is already set when the click returns, so no pumping is needed
            // before checking it.
            Assert.NotEmpty(item.ConnectionFailedMsg);
            Assert.Equal(item.ConnectionFailedMsg, ItemPanel(item).Text);

            // Putting the right connection string on the same cd that went to Init and calling
            // Start retries the connection. Success puts the first visualizer back into the item's
            // panel.
            cd.ConnectionString = Servers.PostgreSQL().ConnectionString;
            item.Item.Start();
            Assert.True(item.Connected);
            Assert.Contains(panel.Visualizers.First(), ItemPanel(item).Controls.Cast<Control>());
        }
    }
}
