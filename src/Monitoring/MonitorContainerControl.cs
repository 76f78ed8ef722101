/*
 * Slide panel that lists one tile per monitor group on the left and shows the clicked group's
 * panel in the main area. Init builds a tile and a MonitorPanelControl for each group, links tile
 * to panel and panel to group through their Tag properties, and hands the connection data to every
 * group and item. Clicking a tile stops the group that was shown, animates the new panel's
 * visualizers in and starts its group. One shared timer drives DoWork on the live items of every
 * running group. Stop and Dispose disconnect the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cymevio.Database.Monitor;
using Cymevio.Database.Provider;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using Cymevio.Database.Logic.Win;
using AnimatorNS;
using DevComponents.DotNetBar.Metro;
using System.ComponentModel;
using Cymevio.Framework.Data;

namespace Cymevio.Database.Monitoring
{
    public class MonitorContainerControl : SlidePanel    
    {
        private AnimationHelper animationHelper;
        MonitorDataContainer mondc = new MonitorDataContainer();
        DatabaseProvider provider;
        Cymevio.Framework.Data.ConnectionData cd;
        public MonitorContainerControl()
        {
            InitializeComponent();
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            animationHelper = new AnimationHelper(animator);            
            // 5000 ms replaces the Timer's default of 100 ms, so live items refresh every five
            // seconds while the timer runs.
            timerRealTime.Interval = 5000;
        }

        protected void Disconnect()
        {
            // Errors are discarded, so Stop and Dispose still finish when the provider fails to
            // close.
            try
            {
                if (provider != null)
                {
                    provider.Disconnect();
                    provider.Dispose();
                }
            }
            catch (Exception ex)
            {

            }
        }

        
        public void Init(Cymevio.Framework.Data.ConnectionData cd, Cymevio.Database.Monitor.MonitorDataContainer mondc)
        {
            
            // Clearing also removes the designer's placeholder container, so the panel ends up
            // holding only the tiles built below.
            this.metroTilePanel1.Items.Clear();
            this.cd = cd;
            bool start = true;
            this.mondc = mondc;
            this.mondc = mondc;
            
            // i starts at 1 and is incremented before use, so the first group gets 2: its tile is
            // named metroTileItem12 and colored (eMetroTileColor)2. The third group gets
            // metroTileItem14 and color value 4. The enum cast is not range-checked.
            int i = 1;
            foreach (MonitorGroup mondata in mondc.Items)
            {
                i++;
                mondata.Connection = cd;

                foreach (MonitorItem item in mondata.Items)
                {
                    item.Connection = cd;
                }

                MonitorPanelControl monicon = new MonitorPanelControl();
                monicon.MonitorContainer = this;
                monicon.Tag = mondata;

                monicon.AutoScroll = true;
                monicon.Dock = System.Windows.Forms.DockStyle.Fill;
                
                //Create the "metroTileItem1"  
                DevComponents.DotNetBar.Metro.MetroTileItem metroTileItem1 = new DevComponents.DotNetBar.Metro.MetroTileItem();

                metroTileItem1.TileStyle.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
                metroTileItem1.TileStyle.PaddingBottom = 2;
                metroTileItem1.TileStyle.PaddingLeft = 0;
                metroTileItem1.TileStyle.PaddingRight = 0;
                metroTileItem1.TileStyle.PaddingTop = 0;
                
                metroTileItem1.Name = "metroTileItem1"+i.ToString();
                metroTileItem1.TileSize = new System.Drawing.Size(150, 80);
                metroTileItem1.ImageTextAlignment = System.Drawing.ContentAlignment.TopLeft;
                metroTileItem1.ItemAlignment = DevComponents.DotNetBar.eItemAlignment.Near;
                metroTileItem1.TitleTextAlignment = System.Drawing.ContentAlignment.BottomLeft;
                metroTileItem1.TitleText = mondata.Title;
                metroTileItem1.Tag = monicon;
                metroTileItem1.Click += new System.EventHandler(metroTileItem1_Click);
                metroTileItem1.TileColor = (eMetroTileColor)i;
                metroTileItem1.AnimationEnabled = true;
                metroTileItem1.AnimationDuration = 1000;
                metroTileItem1.AutoRotateFramesInterval = 2000;
                monicon.TileItem = metroTileItem1;
                this.metroTilePanel1.Items.Add(metroTileItem1);



                // start is always true here, so every group's panel is initialized with the
                // provider field during Init, before any tile is clicked.
                if (start)
                {
                    monicon.InitMonitor(provider, mondata);
                }
            }

            // Each call to Init adds one more subscription to this event.
            animationHelper.animator.AllAnimationsCompleted += new EventHandler(animator_AllAnimationsCompleted);
        }

        /// <summary>
        /// SQL Server connections map to an orange tile, and every other provider type maps to the
        /// default color.
        /// </summary>
        private eMetroTileColor GetColor(Cymevio.Framework.Data.ConnectionData cd)
        {
            if (cd.ProviderType == ProviderType.SQLServer)
            {
                return eMetroTileColor.Orange;
            }
            return eMetroTileColor.Default;
        }

        void animator_AllAnimationsCompleted(object sender, System.EventArgs e)
        {

        }
        
        MonitorPanelControl CurrentPanel;
        MonitorPanelControl PrePanel;
        DevComponents.DotNetBar.Metro.MetroTileItem currentmti;

        private void metroTileItem1_Click(object sender, EventArgs e)
        {
            DevComponents.DotNetBar.Metro.MetroTileItem mti = sender as DevComponents.DotNetBar.Metro.MetroTileItem;


            // Clicking the tile that is already shown does nothing.
            if (currentmti == mti)
            {
                return;
            }

            currentmti = mti;

            if (CurrentPanel != null)
            {

                // Stopping the previous group also stops the shared timer; Start below restarts
                // it.
                this.Stop(CurrentPanel.Tag as MonitorGroup);
            }


            MonitorPanelControl micon = mti.Tag as MonitorPanelControl;

            // Each panel is added to mainPanel once, on its first click, and then stays there;
            // later clicks only bring it to the front.
            bool ispanel = this.mainPanel.Controls.Contains(micon);
            if (!ispanel)
            {
                this.mainPanel.Controls.Add(micon);
            }
            
            DoAnimate(micon);
            
            PrePanel = CurrentPanel;

            CurrentPanel = micon;

            // Blocks until the visualizers finish animating, so the group starts only after its
            // panel is fully shown.
            animationHelper.animator.WaitAllAnimations();

            Start(CurrentPanel.Tag as MonitorGroup);

        }


        private void DoAnimate(MonitorPanelControl micon)
        {
            // Visualizers are hidden first so the animator can reveal each one. The panel is
            // brought to the front before the animations begin.
            foreach (BaseVisualizer item in micon.Visualizers)
            {
                item.Visible = false;
            }

            micon.BringToFront();
            foreach (BaseVisualizer item in micon.Visualizers)
            {
                animationHelper.DoAnimation(item);
            }
        }
         
        

        private void button1_Click(object sender, EventArgs e)
        {

            foreach (var item in mondc.Items)
            {
                foreach (MonitorItem mon in item.Items)
                {
                    // Starts every item's visualizer in every group, whichever tile is selected.
                    mon.Item.Start();
                }
            }
        }

        public void Stop(MonitorGroup monData)
        {
            // Because the timer is shared, stopping one group halts ticks for all groups until a
            // group is started again.
            monData.IsRunning = false;
            this.timerRealTime.Stop();
        }

        public void Stop()
        {
            // An exception from any item ends the loop, skips the disconnect and is discarded.
            try
            {

                foreach (var item in mondc.Items)
                {
                    foreach (var it in item.Items)
                    {
                        if (it.Item != null)
                        {
                            it.Item.Stop();
                        }
                    }
                }
                this.Disconnect();
            }
            catch (Exception)
            {

            }

        }

        public void Start()
        {
            foreach (var item in mondc.Items)
            {
            }

        }

        public void Start(MonitorGroup monData)
        {
            monData.IsRunning = true;
            this.timerRealTime.Start();
            // A group flagged UseGroupasItem is started through its own visualizer. Otherwise each
            // item that has a visualizer is started.
            if (monData.UseGroupasItem)
            {

                monData.Item.Start();
            }
            else
            {

                foreach (MonitorItem item in monData.Items)
                {

                    if (item.Item != null)
                    {
                        item.Item.Start();
                    }

                }
            }

        }

        private void tabControl_TabItemClose(object sender, DevComponents.DotNetBar.TabStripActionEventArgs e)
        {

        }

        private void timerRealTime_Tick(object sender, EventArgs e)
        {
            // Only running groups are visited. Within them, only items that have a visualizer and
            // are Live get a DoWork call.
            foreach (var item in mondc.Items)
            {
                if (item.IsRunning)
                {
                    foreach (MonitorItem it in item.Items)
                    {
                        if (it.Item != null)
                        {
                            if (it.Live)
                            {
                                it.Item.DoWork();
                            }
                        }
                    }
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Disconnect runs whether or not disposing is true.
            this.Disconnect();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// The tile panel is docked left at 182 pixels wide and the main panel fills the rest. The
        /// timer's Tick handler is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            AnimatorNS.Animation animation2 = new AnimatorNS.Animation();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MonitorContainerControl));
            this.mainPanel = new DevComponents.DotNetBar.PanelEx();
            this.metroTilePanel1 = new DevComponents.DotNetBar.Metro.MetroTilePanel();
            this.itemContainer1 = new DevComponents.DotNetBar.ItemContainer();
            this.metroTileItem1 = new DevComponents.DotNetBar.Metro.MetroTileItem();
            this.animator = new AnimatorNS.Animator(this.components);
            this.timerRealTime = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // mainPanel
            this.mainPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.animator.SetDecoration(this.mainPanel, AnimatorNS.DecorationType.None);
            this.mainPanel.DisabledBackColor = System.Drawing.Color.Empty;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(182, 0);
            this.mainPanel.Name = "tabControl";
            this.mainPanel.Size = new System.Drawing.Size(916, 531);
            this.mainPanel.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.mainPanel.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.mainPanel.Style.BackgroundImagePosition = DevComponents.DotNetBar.eBackgroundImagePosition.Center;
            this.mainPanel.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.mainPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.mainPanel.Style.GradientAngle = 90;
            this.mainPanel.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.mainPanel.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.mainPanel.TabIndex = 2;
            // metroTilePanel1
            this.metroTilePanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(211)))), ((int)(((byte)(223)))), ((int)(((byte)(240)))));
            this.metroTilePanel1.BackgroundStyle.Class = "MetroTilePanel";
            this.metroTilePanel1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.metroTilePanel1.ContainerControlProcessDialogKey = true;
            this.animator.SetDecoration(this.metroTilePanel1, AnimatorNS.DecorationType.None);
            this.metroTilePanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.metroTilePanel1.DragDropSupport = true;
            this.metroTilePanel1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.itemContainer1});
            this.metroTilePanel1.ItemSpacing = 5;
            this.metroTilePanel1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.metroTilePanel1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
            this.metroTilePanel1.Location = new System.Drawing.Point(0, 0);
            this.metroTilePanel1.Margin = new System.Windows.Forms.Padding(0);
            this.metroTilePanel1.Name = "metroTilePanel1";
            this.metroTilePanel1.Size = new System.Drawing.Size(182, 531);
            this.metroTilePanel1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2010;
            this.metroTilePanel1.TabIndex = 0;
            this.metroTilePanel1.Text = "metroTilePanel1";
            // itemContainer1
            this.itemContainer1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
            this.itemContainer1.Name = "itemContainer1";
            this.itemContainer1.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.metroTileItem1});
            this.itemContainer1.TitleStyle.Class = "MetroTileGroupTitle";
            this.itemContainer1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.itemContainer1.TitleText = "First";
            // metroTileItem1
            this.metroTileItem1.Name = "metroTileItem1";
            this.metroTileItem1.SymbolColor = System.Drawing.Color.Empty;
            this.metroTileItem1.TileColor = DevComponents.DotNetBar.Metro.eMetroTileColor.Default;
            this.metroTileItem1.TileSize = new System.Drawing.Size(150, 90);
            this.metroTileItem1.TileStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            // animator
            this.animator.AnimationType = AnimatorNS.AnimationType.Scale;
            this.animator.Cursor = null;
            animation2.AnimateOnlyDifferences = true;
            animation2.BlindCoeff = ((System.Drawing.PointF)(resources.GetObject("animation2.BlindCoeff")));
            animation2.LeafCoeff = 0F;
            animation2.MaxTime = 1F;
            animation2.MinTime = 0F;
            animation2.MosaicCoeff = ((System.Drawing.PointF)(resources.GetObject("animation2.MosaicCoeff")));
            animation2.MosaicShift = ((System.Drawing.PointF)(resources.GetObject("animation2.MosaicShift")));
            animation2.MosaicSize = 0;
            animation2.Padding = new System.Windows.Forms.Padding(0);
            animation2.RotateCoeff = 0F;
            animation2.RotateLimit = 0F;
            animation2.ScaleCoeff = ((System.Drawing.PointF)(resources.GetObject("animation2.ScaleCoeff")));
            animation2.SlideCoeff = ((System.Drawing.PointF)(resources.GetObject("animation2.SlideCoeff")));
            animation2.TimeCoeff = 0F;
            animation2.TransparencyCoeff = 0F;
            this.animator.DefaultAnimation = animation2;
            this.timerRealTime.Tick += new System.EventHandler(this.timerRealTime_Tick);
            // MonitorContainerControl
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.metroTilePanel1);
            this.animator.SetDecoration(this, AnimatorNS.DecorationType.None);
            this.Name = "MonitorContainerControl";
            this.Size = new System.Drawing.Size(1098, 531);
            this.ResumeLayout(false);

        }

        #endregion

        private DevComponents.DotNetBar.PanelEx mainPanel;
        private DevComponents.DotNetBar.Metro.MetroTilePanel metroTilePanel1;
        private DevComponents.DotNetBar.ItemContainer itemContainer1;
        private DevComponents.DotNetBar.Metro.MetroTileItem metroTileItem1;
        private AnimatorNS.Animator animator;
        System.Windows.Forms.Timer timerRealTime;

        #endregion
    }
}
