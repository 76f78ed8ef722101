// Stand-in for DevComponents DotNetBar, which no package registry serves: only the members that
// the monitor's own files call, built on the standard WinForms controls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// An item builds its WinForms control on first access to Control, and Text, Enabled and Font
    /// pass straight through to that control. Bar and MetroTilePanel hand their ShowItems to a
    /// SubItemsCollection, so any add, remove or clear rebuilds their child controls. Bar then lays
    /// out Near items from the left and Far items from the right, skipping hidden ones.
    /// MetroTilePanel flattens ItemContainers into a single flow of tiles. Settings with no
    /// WinForms counterpart are stored and never read.
    /// </summary>
    public enum eCornerType { Square, Rounded }
    public enum eItemAlignment { Near, Far }
    public enum eDotNetBarStyle { Office2010, StyleManagerControlled }
    public enum eColorSchemePart { None, PanelBackground, PanelBorder, PanelText, ItemText }
    public enum eBackgroundImagePosition { Center }
    public enum eOrientation { Horizontal, Vertical }
    public enum eBorderType { Raised }
    public enum eTabStripAlignment { Top }

    public class TabStripActionEventArgs : EventArgs { }

    public class ColorPart
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    /// <summary>Style settings the designer code sets; kept, not drawn.</summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public StringAlignment Alignment { get; set; }
        public eBackgroundImagePosition BackgroundImagePosition { get; set; }
        public int GradientAngle { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public ColorPart BackColor1 { get; } = new ColorPart();
        public ColorPart BackColor2 { get; } = new ColorPart();
        public ColorPart BorderColor { get; } = new ColorPart();
        public ColorPart ForeColor { get; } = new ColorPart();
    }

    /// <summary>Items of a bar or tile panel; a change asks the owner to show them again.</summary>
    public class SubItemsCollection : Collection<BaseItem>
    {
        internal Action Changed;
        public void AddRange(BaseItem[] items)
        {
            foreach (var item in items) Add(item);
        }
        protected override void InsertItem(int index, BaseItem item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
    }

    /// <summary>An item shown by a WinForms control that it creates on first use.</summary>
    public class BaseItem
    {
        Control control;
        public string Name { get; set; }
        public object Tag { get; set; }
        public eItemAlignment ItemAlignment { get; set; }
        public event EventHandler Click;

        public Control Control
        {
            get
            {
                if (control == null)
                {
                    control = CreateControl();
                    control.Click += (s, e) => RaiseClick();
                }
                return control;
            }
        }
        protected virtual Control CreateControl() { return new Label { AutoSize = true, TextAlign = ContentAlignment.MiddleLeft }; }
        protected void RaiseClick() { Click?.Invoke(this, EventArgs.Empty); }

        public virtual string Text { get { return Control.Text; } set { Control.Text = value; } }
        bool visible = true;
        public bool Visible
        {
            get { return visible; }
            set { visible = value; Control.Visible = value; Control.Parent?.PerformLayout(); }
        }
        public bool Enabled { get { return Control.Enabled; } set { Control.Enabled = value; } }
        public Font Font { get { return Control.Font; } set { Control.Font = value; } }
    }

    public class LabelItem : BaseItem { }

    public class ButtonItem : BaseItem
    {
        public int ImagePaddingHorizontal { get; set; }
        public int ImagePaddingVertical { get; set; }
        public string Tooltip { get; set; }
        protected override Control CreateControl() { return new Button { AutoSize = true }; }
    }

    /// <summary>A drop-down list; a click on it raises Click, picking a value, also from code,
    /// raises SelectedIndexChanged.</summary>
    public class ComboBoxItem : BaseItem
    {
        ComboBox Combo { get { return (ComboBox)Control; } }
        public int DropDownHeight { get { return Combo.DropDownHeight; } set { Combo.DropDownHeight = value; } }
        public int ItemHeight { get { return Combo.ItemHeight; } set { Combo.ItemHeight = value; } }
        public int ComboWidth { get { return Combo.Width; } set { Combo.Width = value; } }
        public ComboBox.ObjectCollection Items { get { return Combo.Items; } }
        public int SelectedIndex { get { return Combo.SelectedIndex; } set { Combo.SelectedIndex = value; } }
        public object SelectedItem { get { return Combo.SelectedItem; } set { Combo.SelectedItem = value; } }
        public event EventHandler SelectedIndexChanged;
        protected override Control CreateControl()
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, e);
            return combo;
        }
    }

    /// <summary>Holds tiles or items; a tile panel shows its sub-items.</summary>
    public class ItemContainer : BaseItem
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle TitleStyle { get; } = new ElementStyle();
        public eOrientation LayoutOrientation { get; set; }
        public string TitleText { get; set; }
        public SubItemsCollection SubItems { get; } = new SubItemsCollection();
    }

    /// <summary>A tool bar: Near items from the left, Far items from the right end.</summary>
    public class Bar : Control, System.ComponentModel.ISupportInitialize
    {
        public Bar()
        {
            Items.Changed = ShowItems;
        }
        public SubItemsCollection Items { get; } = new SubItemsCollection();
        public eBorderType DockedBorderStyle { get; set; }
        public eTabStripAlignment DockTabAlignment { get; set; }
        public int ItemSpacing { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public bool Stretch { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public event EventHandler ItemClick;
        public void BeginInit() { }
        public void EndInit() { }

        void ShowItems()
        {
            Controls.Clear();
            foreach (var item in Items)
            {
                Controls.Add(item.Control);
                item.Click -= OnItemClick;
                item.Click += OnItemClick;
            }
            PerformLayout();
        }
        void OnItemClick(object sender, EventArgs e) { ItemClick?.Invoke(sender, e); }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int near = ItemSpacing, far = ClientSize.Width - ItemSpacing;
            foreach (var item in Items)
            {
                var c = item.Control;
                if (!item.Visible) continue;
                int top = Math.Max(0, (ClientSize.Height - c.Height) / 2);
                if (item.ItemAlignment == eItemAlignment.Near)
                {
                    c.Location = new Point(near, top);
                    near += c.Width + ItemSpacing;
                }
            }
            for (int i = Items.Count - 1; i >= 0; i--)
            {
                var c = Items[i].Control;
                if (!Items[i].Visible || Items[i].ItemAlignment != eItemAlignment.Far) continue;
                far -= c.Width;
                c.Location = new Point(far, Math.Max(0, (ClientSize.Height - c.Height) / 2));
                far -= ItemSpacing;
            }
            base.OnLayout(levent);
        }
    }

    /// <summary>A panel that draws its Text (an error message, for one) in the middle.</summary>
    public class PanelEx : Panel
    {
        public PanelEx()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public Color DisabledBackColor { get; set; }
        public Color CanvasColor { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
        public ElementStyle StyleMouseDown { get; } = new ElementStyle();
        public ElementStyle StyleMouseOver { get; } = new ElementStyle();

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var format = new StringFormat { Alignment = Style.Alignment, LineAlignment = StringAlignment.Center };
            using (var brush = new SolidBrush(ForeColor))
            {
                e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
            }
        }
    }

    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class DataGridViewX : DataGridView
    {
        public bool SelectAllSignVisible { get; set; }
    }

    public class SlidePanel : ContainerControl { }
}

namespace DevComponents.DotNetBar.Metro
{
    public enum eMetroTileColor { Default, Blue, Yellow, Green, Teal, Orange, Magenta, Maroon, Plum, Azure, Olive, RedViolet, Gray }

    /// <summary>A tile: a coloured button showing its TitleText; a click raises the tile's Click.</summary>
    public class MetroTileItem : BaseItem
    {
        static readonly Color[] colors = { Color.SteelBlue, Color.RoyalBlue, Color.Goldenrod, Color.ForestGreen, Color.Teal, Color.DarkOrange,
            Color.MediumVioletRed, Color.Maroon, Color.Plum, Color.DeepSkyBlue, Color.Olive, Color.PaleVioletRed, Color.Gray };
        public ElementStyle TileStyle { get; } = new ElementStyle();
        public ContentAlignment ImageTextAlignment { get; set; }
        public Color SymbolColor { get; set; }
        public bool AnimationEnabled { get; set; }
        public int AnimationDuration { get; set; }
        public int AutoRotateFramesInterval { get; set; }
        public string TitleText { get { return Text; } set { Text = value; } }
        public ContentAlignment TitleTextAlignment { get { return ((Button)Control).TextAlign; } set { ((Button)Control).TextAlign = value; } }
        public Size TileSize { get { return Control.Size; } set { Control.Size = value; } }
        public eMetroTileColor TileColor
        {
            get { return (eMetroTileColor)Array.IndexOf(colors, Control.BackColor); }
            set { Control.BackColor = colors[(int)value % colors.Length]; }
        }
        protected override Control CreateControl()
        {
            return new Button { FlatStyle = FlatStyle.Flat, ForeColor = Color.White, Font = new Font(FontFamily.GenericSansSerif, 10F) };
        }
    }

    /// <summary>Shows its tiles, also those inside an ItemContainer, one after the other.</summary>
    public class MetroTilePanel : FlowLayoutPanel
    {
        public MetroTilePanel()
        {
            AutoScroll = true;
            Items.Changed = ShowItems;
        }
        public SubItemsCollection Items { get; } = new SubItemsCollection();
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public bool ContainerControlProcessDialogKey { get; set; }
        public bool DragDropSupport { get; set; }
        public int ItemSpacing { get; set; }
        public string LicenseKey { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public eOrientation LayoutOrientation
        {
            get { return FlowDirection == FlowDirection.TopDown ? eOrientation.Vertical : eOrientation.Horizontal; }
            set { FlowDirection = value == eOrientation.Vertical ? FlowDirection.TopDown : FlowDirection.LeftToRight; WrapContents = false; }
        }

        void ShowItems()
        {
            Controls.Clear();
            foreach (var item in Items) AddTiles(item);
        }
        void AddTiles(BaseItem item)
        {
            var container = item as ItemContainer;
            if (container == null)
            {
                item.Control.Margin = new Padding(ItemSpacing);
                Controls.Add(item.Control);
                return;
            }
            container.SubItems.Changed = ShowItems;
            foreach (var sub in container.SubItems) AddTiles(sub);
        }
    }
}
