/*
 * Fills the chart once in Init from the monitor item's axis titles, 3D flag and series. After
 * that, every timer tick calls GetData with the stored provider and item. The DoWorkCompleted
 * overload that takes a table refreshes the optional table, may add series for new numeric
 * columns, and appends one point per series. The overload that takes an exception shows the error
 * through ParentControl and sets onError. The next successful result clears that error, so the
 * flag is the state the two overloads share.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;

namespace Cymevio.Database.Monitoring
{
    /// <summary>
    /// Live chart of a monitor item: each result adds one point per series, at the current time,
    /// from the first row's column that the series' YValueMembers names. ChartAndTable items also
    /// show the rows in a table below the chart.
    /// </summary>
    public class ChartControl : BaseVisualizer
    {
        Chart chart = new Chart();

        public override void Init(DatabaseProvider provider, MonitorItem monItem)
        {
            base.Init(provider, monItem);
            Dock = DockStyle.Fill;
            ChartArea area = new ChartArea();
            area.Area3DStyle.Enable3D = monItem.Enable3D;
            area.AxisX.Title = monItem.AxisXTitle;
            area.AxisY.Title = monItem.AxisYTitle;
            chart.ChartAreas.Add(area);
            chart.Legends.Add(new Legend());
            chart.Dock = DockStyle.Fill;
            foreach (Series series in monItem.Series)
            {
                AddSeries(series);
            }
            Controls.Add(chart);
            // TableView stays null for every other style, and OnResize and DoWorkCompleted check
            // for null before using it.
            if (monItem.Visualize == MonitorItem.VisualizeStyle.ChartAndTable)
            {
                TableView = new DbTableView();
                TableView.Dock = DockStyle.Bottom;
                Controls.Add(TableView);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (TableView != null)
            {
                // The table takes the lower half of the control, and the Fill-docked chart gets
                // what is left.
                TableView.Height = Height / 2;
            }
        }

        void AddSeries(Series series)
        {
            if (string.IsNullOrEmpty(series.Name))
            {
                // A series with no name takes the name of the column it plots. For example,
                // YValueMembers "connections" gives a series named "connections".
                series.Name = series.YValueMembers;
            }
            chart.Series.Add(series);
        }

        public override void timerRealTimeData_Tick(object sender, EventArgs e)
        {
            GetData(provider, monItem);
        }

        public override void DoWorkCompleted(DataTable result)
        {
            if (onError)
            {
                // The error shown by the exception overload is removed on the first result that
                // arrives after it.
                ParentControl.CleanError();
                onError = false;
            }
            if (TableView != null)
            {
                // The table is refreshed before the empty check, so an empty or null result still
                // reaches it.
                TableView.InitData(result);
            }
            if (result == null || result.Rows.Count == 0)
            {
                return;
            }
            if (monItem.AddSeriesFromColumns)
            {
                // The list is split on commas without trimming. With "host, pid", the second entry
                // is " pid", which does not match a column named "pid".
                string[] omitFields = monItem.OmitFields.Split(',');
                foreach (DataColumn column in result.Columns)
                {
                    object value = result.Rows[0][column];
                    // A column gets a new series only if all of these hold: it is not omitted, no
                    // series plots it yet, and its first-row value is a number or DBNull. A null
                    // value now still gets a series, so points can follow once the value turns
                    // numeric.
                    if (!omitFields.Contains(column.ColumnName) && !monItem.Series.Any(s => s.YValueMembers == column.ColumnName) && (value == DBNull.Value || IsNumber(value)))
                    {
                        ChartHelper.AddSerie(column.ColumnName, monItem);
                        // This relies on ChartHelper.AddSerie appending the new series to the end
                        // of monItem.Series.
                        AddSeries(monItem.Series.Last());
                    }
                }
            }
            // One timestamp is used for every series, so the points of a single result line up on
            // the X axis.
            DateTime now = DateTime.Now;
            foreach (Series series in monItem.Series)
            {
                // Series whose column is missing or not numeric in this result are skipped, and
                // they get no point for this tick.
                if (!result.Columns.Contains(series.YValueMembers) || !IsNumber(result.Rows[0][series.YValueMembers]))
                {
                    continue;
                }
                series.Points.AddXY(now, Convert.ToDouble(result.Rows[0][series.YValueMembers]));
                // This keeps a sliding window. With NumberOfPointsInChart = 60, the 61st point
                // removes the oldest one. A limit of 0 or less empties the series after every
                // point.
                while (series.Points.Count > monItem.NumberOfPointsInChart)
                {
                    series.Points.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// A text such as a client address is not a number: its column gets no series and no point.
        /// </summary>
        static bool IsNumber(object value)
        {
            double number;
            return double.TryParse(Convert.ToString(value), NumberStyles.Float, CultureInfo.CurrentCulture, out number);
        }

        public override void DoWorkCompleted(Exception exp)
        {
            // Only one level is unwrapped: the inner exception's message is shown when there is
            // one, otherwise the exception's own.
            Exception exception = exp.InnerException != null ? exp.InnerException : exp;
            onError = true;
            ParentControl.ShowError(exception.Message);
        }
    }
}
