/*
 * Builds one MonitorItemControl per item of a group and lays them out itself in OnLayout, from top
 * to bottom. Visualizers exposes each item's BaseVisualizer, which Dispose uses to close the
 * items' connections before the base disposal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using DevComponents.DotNetBar.Metro;

namespace Cymevio.Database.Monitoring
{
    /// <summary>
    /// The panel of one group: one MonitorItemControl per item, stacked, each as high as its
    /// item's PercentForHeight of the panel (0: an equal share).
    /// </summary>
    public class MonitorPanelControl : UserControl
    {
        List<MonitorItemControl> itemControls = new List<MonitorItemControl>();

        public MonitorContainerControl MonitorContainer { get; set; }
        public MetroTileItem TileItem { get; set; }

        public IEnumerable<BaseVisualizer> Visualizers
        {
            get { return itemControls.Select(c => c.baseVisualizer); }
        }

        public void InitMonitor(DatabaseProvider provider, MonitorGroup group)
        {
            foreach (MonitorItem item in group.Items)
            {
                MonitorItemControl itemControl = new MonitorItemControl();
                // Dock is None because OnLayout sets every bound, and docking would override it.
                itemControl.Dock = DockStyle.None;
                itemControl.InitMonitor(provider, item);
                itemControls.Add(itemControl);
                Controls.Add(itemControl);
            }
            // Layout runs once after all items are added, so an equal share is computed from the
            // full item count.
            PerformLayout();
        }

        /// <summary>
        /// Closes the connections of the items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BaseVisualizer visualizer in Visualizers)
                {
                    visualizer.DisposeControl();
                }
            }
            base.Dispose(disposing);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // AutoScrollPosition.Y is zero or negative, so a scrolled panel moves every item up by
            // that amount.
            int top = AutoScrollPosition.Y;
            foreach (MonitorItemControl itemControl in itemControls)
            {
                float percent = itemControl.baseVisualizer.monItem.PercentForHeight;
                if (percent <= 0)
                {
                    // Shares are not normalized. In a panel 600 high with items of 0, 0 and 50
                    // percent, the two zero items get 33.3% (200) each and the third gets 300, 700
                    // in total.
                    percent = 100f / itemControls.Count;
                }
                // The height is truncated. With 3 equal items in a panel 100 high, each gets 33,
                // leaving 1 pixel at the bottom.
                int height = (int)(ClientSize.Height * percent / 100);
                itemControl.SetBounds(0, top, ClientSize.Width, height);
                top += height;
            }
            base.OnLayout(e);
        }
    }
}
