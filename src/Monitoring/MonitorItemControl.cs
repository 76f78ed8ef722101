/*
 * Shows one monitor item in a user control, with a toolbar for title, parameter choice and start
 * and stop. InitMonitor must run first: it links the item to this control and creates the
 * visualizer that every later call uses. Start connects the item when needed and shows the error
 * text if that fails. It also refreshes the parameter list before starting the visualizer. The
 * start and stop buttons follow the visualizer's stopped state after each change.
 */
using System;
using System.Collections.Generic;
using Cymevio.Database.Monitor;
using DevComponents.DotNetBar;
using Cymevio.Database.Provider;
using Cymevio.Database.Monitoring.Monitors.SQLServer;
using Cymevio.Framework.Win;
using System.Windows.Forms;

namespace Cymevio.Database.Monitoring
{
    public partial class MonitorItemControl : UserControl, IMonitorItem
    {
        public EventHandler saveToolStripButton_Click { get; set; }
        public EventHandler openToolStripButton_Click { get; set; }
        public EventHandler copyToolStripButton_Click { get; set; }
        #region IMonitorItem Members
        public MonitorItemControl()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
        }

        DatabaseProvider provider;
        MonitorItem monItem;
        public BaseVisualizer baseVisualizer;

        /// <summary>
        /// Stores the provider and item and makes this control the item's IMonitorItem. The
        /// parameter label and combo are shown only for items with UseParameter.
        /// </summary>
        public void InitMonitor(DatabaseProvider provider, MonitorItem monItem)
        {
            this.provider = provider;
            this.monItem = monItem;

            monItem.Item = this;
            lbTitle.Text = monItem.Title; 

            if (monItem.UseParameter)
            {
                lbParameter.Text = monItem.ParameterName;
                lbParameter.Visible = true;
                cbParameter.Visible = true;
              
            }

            // Chart and ChartAndTable both get a ChartControl whether or not the item is live;
            // Table gets a DbTableView. Each of the three styles therefore assigns a visualizer.
            if (monItem.Live && monItem.Visualize == MonitorItem.VisualizeStyle.ChartAndTable)
            {
                baseVisualizer = new ChartControl();
            }
            else if (monItem.Live && monItem.Visualize == MonitorItem.VisualizeStyle.Chart)
            {
                baseVisualizer = new ChartControl();
            }
            else if (!monItem.Live && monItem.Visualize == MonitorItem.VisualizeStyle.Chart)
            {
                baseVisualizer = new ChartControl();
            }
            else if (!monItem.Live && monItem.Visualize == MonitorItem.VisualizeStyle.ChartAndTable)
            {
                baseVisualizer = new ChartControl();
            }
            else if (monItem.Visualize == MonitorItem.VisualizeStyle.Table)
            {
                baseVisualizer = new DbTableView();
            }


            baseVisualizer.ParentControl = this;
            panelMain.Controls.Add(baseVisualizer);
            baseVisualizer.Init(provider, monItem);
            EnableStopStartBtns();

        }
        /// <summary>
        /// Removes the visualizer from the panel and shows the message in its place.
        /// </summary>
        public void ShowError(string msg)
        {
            if (panelMain.Controls.Count > 0) {
                panelMain.Controls.Clear();
            }
            panelMain.Text = msg;
        }
        /// <summary>
        /// Puts the visualizer back; Start calls this only when it is missing from the panel.
        /// </summary>
        public void CleanError()
        {
            panelMain.Controls.Add(baseVisualizer);
        }
        void EnableStopStartBtns()
        {
            btnStart.Enabled = baseVisualizer.isStoped;
            btnStop.Enabled = !baseVisualizer.isStoped;
        }
        /// <summary>
        /// Fills the combo from the visualizer's item. If the current value is missing, IndexOf
        /// returns -1 and Math.Max selects the first entry: with values a, b, c, "b" selects index
        /// 1 and "x" selects index 0.
        /// </summary>
        public void GetParameterValues()
        {
            MonitorItem itemToRun = baseVisualizer.monItem;
            List<string> parameterData = itemToRun.GetParametersData();
            // A restart lists the values anew and keeps the chosen one when it is still there.
            cbParameter.Items.Clear();
            foreach (string parameter in parameterData)
            {
                cbParameter.Items.Add(parameter);
            }


            if (parameterData.Count > 0)
                cbParameter.SelectedIndex = Math.Max(0, parameterData.IndexOf(itemToRun.CurrentParameterValue));

        }
        public void Start()
        {
            // A failed connect leaves Connected false, so the next Start tries again.
            if (!monItem.Connected)
            {
                monItem.Connect();
                if (!monItem.Connected)
                {
                    ShowError(monItem.ConnectionFailedMsg);
                    return;
                }
                // A retry that connects puts the visualizer back in place of the message.
                if (!panelMain.Controls.Contains(baseVisualizer))
                    CleanError();
            }
            // The parameter list is refreshed before the visualizer starts, so its first query can
            // use the chosen value.
            if (baseVisualizer.monItem.UseParameter)
            {
                GetParameterValues();
            }
            if (baseVisualizer != null)
            {
                baseVisualizer.Start();
            }
            EnableStopStartBtns();
        }
        public void Stop()
        {
            if (baseVisualizer != null)
            {
                baseVisualizer.Stop();
            }
            EnableStopStartBtns();

        }
        /// <summary>
        /// Runs one refresh tick of the visualizer directly, without waiting for its timer.
        /// </summary>
        public void DoWork()
        {
            baseVisualizer.timerRealTimeData_Tick(this, new EventArgs());
        }

        #endregion

        private void btnStart_Click(object sender, EventArgs e)
        {
            Start();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            Stop();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {

        }

        private void bar1_ItemClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Copies the chosen value into the monitor item once the selection has changed; with
        /// nothing selected the previous value stays.
        /// </summary>
        private void cbParameter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbParameter.SelectedItem != null)
                monItem.CurrentParameterValue = cbParameter.SelectedItem.ToString();
        }

    }
}
