// Stand-in for DevExpress WinForms: the layout control and its items and groups (DevExpress.XtraLayout, DevExpress.XtraLayout.Utils).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

    /// <summary>Space around a layout item, given as left, right, top, bottom.</summary>
    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all)
        {
        }

        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        /// <summary>
        /// These sides are internal and read-only in this stub, whereas DevExpress exposes Left,
        /// Right, Top and Bottom of a layout Padding as public settable properties.
        /// </summary>
        internal int Left { get; }
        internal int Right { get; }
        internal int Top { get; }
        internal int Bottom { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize }

    public enum TextAlignMode { AlignInLayoutControl, AlignInGroups, AlignInGroupsRecursive, CustomSize, AutoSize }

    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }

    public enum AutoSizeModes { AutoSize, UseMinSizeAndGrow, UseMinAndMaxSize, ResizeToMinSize }

    public enum ControlMaxSizeCalcMode { Default, UseControlMaximumSize, UseControlMaximumSizeIfNotZero, CombineControlMaximumSizeAndIMaxSize }

    /// <summary>The layout control's own hooks that a subclass may call.</summary>
    public interface ILayoutControl
    {
        void OnChangeUICues();
    }

    public class LayoutCustomizationFormOptions
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class LayoutFocusOptions
    {
        public bool EnableAutoTabOrder { get; set; } = true;
    }

    public class LayoutItemTextOptions
    {
        public TextAlignMode TextAlignMode { get; set; }
    }

    public class LayoutViewOptions
    {
        public AutoSizeModes AutoSizeInLayoutControl { get; set; }
        public ControlMaxSizeCalcMode ControlDefaultMaxSizeCalcMode { get; set; }
    }

    public class LayoutAppearanceCollection
    {
        public AppearanceObject Control { get; } = new AppearanceObject();
        public AppearanceObject DisabledLayoutGroupCaption { get; } = new AppearanceObject();
    }

    /// <summary>
    /// A panel that places its controls by its layout items: each item's control goes where the designer put the item
    /// (its Location and Size inside its group), beside the item's caption, and the whole layout is scaled to the panel's size.
    /// </summary>
    public class LayoutControl : ContainerControl, IStyleController, ISupportInitialize, ILayoutControl
    {
        private LayoutControlGroup root;
        private int initCount;
        private readonly List<KeyValuePair<BaseLayoutItem, Rectangle>> placed = new List<KeyValuePair<BaseLayoutItem, Rectangle>>();
        private readonly List<Tuple<LayoutControlItem, Rectangle, Rectangle>> labels = new List<Tuple<LayoutControlItem, Rectangle, Rectangle>>();

        public LayoutControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            Appearance.Control.Changed += (s, e) => Appearance.Control.ApplyTo(this);
        }

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                root = value;
                root?.SetOwner(this);
                RequestLayout();
            }
        }

        /// <summary>
        /// This is only stored. The stub offers no runtime customization, while in DevExpress a
        /// true value lets the user open the customization menu and rearrange items.
        /// </summary>
        public bool AllowCustomization { get; set; } = true;
        public LayoutCustomizationFormOptions OptionsCustomizationForm { get; } = new LayoutCustomizationFormOptions();
        /// <summary>
        /// EnableAutoTabOrder is only stored and the stub never changes tab order, whereas
        /// DevExpress sets the controls' tab order from the layout when it is true.
        /// </summary>
        public LayoutFocusOptions OptionsFocus { get; } = new LayoutFocusOptions();
        /// <summary>
        /// The TextAlignMode here is never read, so captions always take their own measured text
        /// width. DevExpress aligns caption widths across the control or its groups as the mode
        /// says.
        /// </summary>
        public LayoutItemTextOptions OptionsItemText { get; } = new LayoutItemTextOptions();
        /// <summary>
        /// AutoSizeInLayoutControl and ControlDefaultMaxSizeCalcMode are only stored and change
        /// nothing in this stub's layout, unlike in DevExpress.
        /// </summary>
        public LayoutViewOptions OptionsView { get; } = new LayoutViewOptions();
        public LayoutAppearanceCollection Appearance { get; } = new LayoutAppearanceCollection();

        void ILayoutControl.OnChangeUICues()
        {
            Invalidate();
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            RequestLayout();
        }

        internal void RequestLayout()
        {
            if (initCount == 0 && !IsDisposed)
            {
                PerformLayout();
                Invalidate();
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (initCount == 0)
                ArrangeItems();
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            ConnectItemBindings();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            ConnectItemBindings();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ConnectItemBindings();
        }

        private void ConnectItemBindings()
        {
            if (root != null)
                foreach (var item in root.AllItems())
                    item.OwnerBindingContextChanged();
        }

        /// <summary>Places every item's control and remembers where each caption goes.</summary>
        private void ArrangeItems()
        {
            placed.Clear();
            labels.Clear();
            if (root == null)
                return;
            root.SetOwner(this);
            var design = root.Size;
            var client = ClientSize;
            var scaleX = design.Width > 0 && client.Width > 0 ? (double)client.Width / design.Width : 1.0;
            // Across, the layout stretches to the panel's width; down, it keeps the designed heights unless the panel is smaller.
            var scaleY = design.Height > 0 && client.Height > 0 ? Math.Min(1.0, (double)client.Height / design.Height) : 1.0;
            var designRect = new Rectangle(Point.Empty, design.IsEmpty ? client : design);
            SuspendLayout();
            try
            {
                // A first pass finds the labels; the second places the items, widened where a label is cut.
                Func<int, int> scaled = x => (int)Math.Round(x * scaleX);
                Place(root, designRect, true, true, scaled, scaleY, false);
                var mapX = WidenedForLabels(designRect.Width, client.Width, scaleX) ?? scaled;
                placed.Clear();
                Place(root, designRect, true, true, mapX, scaleY, true);
            }
            finally
            {
                ResumeLayout(false);
            }
        }

        /// <summary>
        /// A label keeps at least its text's width: the design columns a cut label spans widen to fit it and
        /// the other columns share what is left. Null when no label is cut.
        /// </summary>
        private Func<int, int> WidenedForLabels(int designWidth, int clientWidth, double scaleX)
        {
            var edges = new SortedSet<int> { 0, designWidth };
            var needs = new List<Tuple<int, int, double>>();
            foreach (var label in labels)
            {
                var need = label.Item3.Width - label.Item1.ControlArea(label.Item3, Font).Width + label.Item1.Control.PreferredSize.Width;
                if (need <= label.Item3.Width || label.Item2.Width <= 0)
                    continue;
                needs.Add(Tuple.Create(label.Item2.Left, label.Item2.Right, (double)need / label.Item2.Width));
                edges.Add(label.Item2.Left);
                edges.Add(label.Item2.Right);
            }
            if (needs.Count == 0)
                return null;
            var xs = edges.ToArray();
            var factors = new double[xs.Length - 1];
            for (var i = 0; i < factors.Length; i++)
                factors[i] = needs.Where(n => n.Item1 <= xs[i] && xs[i + 1] <= n.Item2).Select(n => n.Item3).DefaultIfEmpty(0).Max();
            var fixedWidth = factors.Select((f, i) => f * (xs[i + 1] - xs[i])).Sum();
            var freeDesign = factors.Select((f, i) => f > 0 ? 0 : xs[i + 1] - xs[i]).Sum();
            var freeFactor = freeDesign > 0 ? Math.Max(0, (clientWidth - fixedWidth) / freeDesign) : scaleX;
            return x =>
            {
                double at = 0;
                for (var i = 0; i < factors.Length && xs[i] < x; i++)
                    at += (Math.Min(x, xs[i + 1]) - xs[i]) * (factors[i] > 0 ? factors[i] : freeFactor);
                return (int)Math.Round(at + Math.Max(0, x - designWidth) * freeFactor);
            };
        }

        private void Place(LayoutGroup group, Rectangle designRect, bool visible, bool isRoot, Func<int, int> mapX, double sy, bool placeControls)
        {
            var children = group.Items.ToList();
            if (children.Count == 0)
                return;
            var minX = children.Min(i => i.Location.X);
            var minY = children.Min(i => i.Location.Y);
            var width = children.Max(i => i.Location.X + i.Size.Width) - minX;
            var height = children.Max(i => i.Location.Y + i.Size.Height) - minY;
            // The children's block sits centred in the group across, and against its bottom when a caption takes the top.
            var offX = Math.Max(0, (designRect.Width - width) / 2);
            var hasCaption = !isRoot && group.GroupBordersVisible && group.TextVisible;
            var offY = hasCaption ? Math.Max(0, designRect.Height - height - offX) : Math.Max(0, (designRect.Height - height) / 2);
            foreach (var item in children)
            {
                var itemVisible = visible && item.Visibility != LayoutVisibility.Never && item.Visibility != LayoutVisibility.OnlyInCustomization;
                var design = new Rectangle(designRect.X + offX + item.Location.X - minX, designRect.Y + offY + item.Location.Y - minY, item.Size.Width, item.Size.Height);
                var actual = Rectangle.FromLTRB(mapX(design.Left), (int)Math.Round(design.Top * sy), mapX(design.Right), (int)Math.Round(design.Bottom * sy));
                var subGroup = item as LayoutGroup;
                if (subGroup != null)
                {
                    if (itemVisible)
                        placed.Add(new KeyValuePair<BaseLayoutItem, Rectangle>(item, actual));
                    Place(subGroup, design, itemVisible, false, mapX, sy, placeControls);
                    continue;
                }
                if (itemVisible)
                    placed.Add(new KeyValuePair<BaseLayoutItem, Rectangle>(item, actual));
                var controlItem = item as LayoutControlItem;
                if (controlItem?.Control == null)
                    continue;
                if (controlItem.Control.Parent == null)
                    Controls.Add(controlItem.Control);
                if (placeControls)
                    PlaceControl(controlItem, actual, itemVisible);
                else if (itemVisible && controlItem.Control is LabelControl)
                    labels.Add(Tuple.Create(controlItem, design, actual));
            }
        }

        private void PlaceControl(LayoutControlItem item, Rectangle rect, bool visible)
        {
            var control = item.Control;
            var shown = visible && item.ContentVisible;
            if (item.AppliedVisible != shown)
            {
                control.Visible = shown;
                item.AppliedVisible = shown;
            }
            if (!shown)
                return;
            var area = item.ControlArea(rect, Font);
            // Single-line editors and buttons keep their designed height; the rest fill the item.
            if (item.MaxSize.Height > 0 && area.Height > item.MaxSize.Height)
                area.Height = item.MaxSize.Height;
            if (item.MaxSize.Width > 0 && area.Width > item.MaxSize.Width)
                area.Width = item.MaxSize.Width;
            if (IsFixedHeight(control))
            {
                // Such a control takes its own height, centred in the item, up to the whole item's height.
                var least = control is SimpleButton || control is CheckButton ? 24 : 20;
                var designed = Math.Min(Math.Max(control.PreferredSize.Height, least), Math.Max(rect.Height, 1));
                var top = area.Y + (area.Height - designed) / 2;
                top = Math.Max(rect.Top, Math.Min(top, rect.Bottom - designed));
                area = new Rectangle(area.X, top, area.Width, designed);
            }
            if (control.Bounds != area)
            {
                control.Bounds = area;
                control.PerformLayout();
            }
        }

        private static bool IsFixedHeight(Control control)
        {
            if (control is MemoEdit || control is PictureEdit)
                return false;
            return control is TextEdit || control is CheckEdit || control is SimpleButton || control is CheckButton;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var pair in placed)
                pair.Key.Paint(e.Graphics, pair.Value, Font, ForeColor);
        }
    }

    /// <summary>Base of layout items and groups: where the item is, its caption and how it looks.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize, IBindableComponent
    {
        private Point location;
        private Size size;
        private string text = string.Empty;
        private bool textVisible = true;
        private LayoutVisibility visibility;
        private ControlBindingsCollection dataBindings;
        private BindingContext bindingContext;

        public BaseLayoutItem()
        {
            AppearanceItemCaption = new AppearanceObject();
            AppearanceItemCaption.Changed += (s, e) => Changed();
        }

        internal LayoutControl Owner { get; private set; }

        public string Name { get; set; }
        public AppearanceObject AppearanceItemCaption { get; }
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; } = 5;
        public Utils.Padding Padding { get; set; } = new Utils.Padding(2);
        public Utils.Padding Spacing { get; set; }
        public bool AllowHotTrack { get; set; }
        public bool ShowInCustomizationForm { get; set; } = true;

        public Point Location
        {
            get { return location; }
            set { location = value; Changed(); }
        }

        public Size Size
        {
            get { return size; }
            set { size = value; Changed(); }
        }

        public int Width => size.Width;
        public int Height => size.Height;

        public string Text
        {
            get { return text; }
            set
            {
                if (text == (value ?? string.Empty))
                    return;
                text = value ?? string.Empty;
                Owner?.Invalidate();
            }
        }

        public bool TextVisible
        {
            get { return textVisible; }
            set { textVisible = value; Changed(); }
        }

        public LayoutVisibility Visibility
        {
            get { return visibility; }
            set { visibility = value; Changed(); }
        }

        public ControlBindingsCollection DataBindings => dataBindings ?? (dataBindings = new ControlBindingsCollection(this));

        public BindingContext BindingContext
        {
            get { return bindingContext ?? Owner?.BindingContext; }
            set
            {
                bindingContext = value;
                UpdateBindings();
            }
        }

        internal void OwnerBindingContextChanged()
        {
            if (bindingContext == null)
                UpdateBindings();
        }

        internal virtual void SetOwner(LayoutControl owner)
        {
            var changed = Owner != owner;
            Owner = owner;
            if (changed && bindingContext == null && owner != null)
                UpdateBindings();
        }

        /// <summary>
        /// Connects the item's data bindings (a caption bound to data) to the binding context now in force: a binding
        /// not connected yet is added again, which connects it on every runtime.
        /// </summary>
        private void UpdateBindings()
        {
            if (dataBindings == null || dataBindings.Count == 0 || BindingContext == null)
                return;
            var waiting = dataBindings.Cast<Binding>().Where(b => b.BindingManagerBase == null).ToList();
            foreach (var binding in waiting)
            {
                dataBindings.Remove(binding);
                dataBindings.Add(binding);
            }
        }

        protected void Changed()
        {
            Owner?.RequestLayout();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        internal bool CaptionShown => textVisible && !string.IsNullOrEmpty(text);

        /// <summary>Draws the item's caption inside its place.</summary>
        internal virtual void Paint(Graphics g, Rectangle rect, Font font, Color color)
        {
        }

        internal void DrawCaption(Graphics g, Rectangle rect, Font font, Color color, HorzAlignment fallback)
        {
            var appearance = AppearanceItemCaption;
            var h = appearance.TextOptions.HAlignment == HorzAlignment.Default ? fallback : appearance.TextOptions.HAlignment;
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding
                        | (h == HorzAlignment.Far ? TextFormatFlags.Right : h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left)
                        | (appearance.TextOptions.WordWrap == WordWrap.Wrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            TextRenderer.DrawText(g, text, appearance.Font ?? font, rect, appearance.HasForeColor ? appearance.ForeColor : color, flags);
        }
    }

    public class LayoutItem : BaseLayoutItem
    {
    }

    /// <summary>An item that holds one control and its caption.</summary>
    public class LayoutControlItem : LayoutItem
    {
        private Control control;
        private bool contentVisible = true;

        public Control Control
        {
            get { return control; }
            set { control = value; AppliedVisible = null; Changed(); }
        }

        internal bool? AppliedVisible { get; set; }

        /// <summary>
        /// ControlAlignment, FillControlToClientArea and TrimClientAreaToControl are only stored,
        /// and the control always fills its area here. DevExpress instead aligns a control that
        /// does not fill its item by ControlAlignment.
        /// </summary>
        public ContentAlignment ControlAlignment { get; set; } = ContentAlignment.MiddleCenter;
        public bool FillControlToClientArea { get; set; } = true;
        public bool TrimClientAreaToControl { get; set; } = true;
        /// <summary>
        /// MinSize and SizeConstraintsType are never read, and only MaxSize is applied in
        /// PlaceControl, whereas DevExpress enforces MinSize when the constraints type is Custom.
        /// </summary>
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public Locations TextLocation { get; set; }

        public bool ContentVisible
        {
            get { return contentVisible; }
            set { contentVisible = value; AppliedVisible = null; Changed(); }
        }

        private Rectangle Inner(Rectangle rect)
        {
            var p = Padding;
            var s = Spacing;
            return Rectangle.FromLTRB(rect.Left + p.Left + s.Left, rect.Top + p.Top + s.Top,
                Math.Max(rect.Left + p.Left + s.Left, rect.Right - p.Right - s.Right), Math.Max(rect.Top + p.Top + s.Top, rect.Bottom - p.Bottom - s.Bottom));
        }

        private int CaptionWidth(Font font)
        {
            // A caption takes the width its text needs (the designed TextSize was measured in another font).
            return TextRenderer.MeasureText(Text, AppearanceItemCaption.Font ?? font, Size.Empty, TextFormatFlags.NoPadding).Width;
        }

        private Rectangle CaptionArea(Rectangle rect, Font font)
        {
            var inner = Inner(rect);
            if (!CaptionShown)
                return Rectangle.Empty;
            if (TextLocation == Locations.Top)
                return new Rectangle(inner.X, inner.Y, inner.Width, Math.Max(TextSize.Height, (AppearanceItemCaption.Font ?? font).Height));
            if (TextLocation == Locations.Right)
            {
                var w = CaptionWidth(font);
                return new Rectangle(inner.Right - w, inner.Y, w, inner.Height);
            }
            // Any TextLocation other than Top and Right, Bottom included, puts the caption on the
            // left in this stub, while DevExpress draws a Bottom caption below the control.
            return new Rectangle(inner.X, inner.Y, CaptionWidth(font), inner.Height);
        }

        /// <summary>Where the control goes: the item's place less padding and caption.</summary>
        internal Rectangle ControlArea(Rectangle rect, Font font)
        {
            var inner = Inner(rect);
            if (!CaptionShown)
                return inner;
            var caption = CaptionArea(rect, font);
            var distance = TextToControlDistance;
            if (TextLocation == Locations.Top)
                return Rectangle.FromLTRB(inner.Left, Math.Min(inner.Bottom, caption.Bottom + distance), inner.Right, inner.Bottom);
            if (TextLocation == Locations.Right)
                return Rectangle.FromLTRB(inner.Left, inner.Top, Math.Max(inner.Left, caption.Left - distance), inner.Bottom);
            return Rectangle.FromLTRB(Math.Min(inner.Right, caption.Right + distance), inner.Top, inner.Right, inner.Bottom);
        }

        internal override void Paint(Graphics g, Rectangle rect, Font font, Color color)
        {
            if (!CaptionShown)
                return;
            DrawCaption(g, CaptionArea(rect, font), font, color, HorzAlignment.Near);
        }
    }

    /// <summary>A blank item that only takes space.</summary>
    public class EmptySpaceItem : LayoutControlItem
    {
    }

    /// <summary>An item that is only a caption.</summary>
    public class SimpleLabelItem : BaseLayoutItem
    {
        public TextAlignModeItem TextAlignMode { get; set; }

        internal override void Paint(Graphics g, Rectangle rect, Font font, Color color)
        {
            if (!CaptionShown)
                return;
            var p = Padding;
            var inner = Rectangle.FromLTRB(rect.Left + p.Left, rect.Top + p.Top, rect.Right - p.Right, rect.Bottom - p.Bottom);
            DrawCaption(g, inner, font, color, HorzAlignment.Near);
        }
    }

    public class LayoutGroupItemCollection : Collection<BaseLayoutItem>
    {
        private readonly LayoutGroup group;

        internal LayoutGroupItemCollection(LayoutGroup group)
        {
            this.group = group;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            base.InsertItem(index, item);
            if (group.Owner != null)
                item.SetOwner(group.Owner);
            group.Owner?.RequestLayout();
        }
    }

    /// <summary>A group of items, optionally framed with a caption.</summary>
    public class LayoutGroup : LayoutItem
    {
        public LayoutGroup()
        {
            Items = new LayoutGroupItemCollection(this);
        }

        public LayoutGroupItemCollection Items { get; }
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }

        internal override void SetOwner(LayoutControl owner)
        {
            base.SetOwner(owner);
            foreach (var item in Items)
                item.SetOwner(owner);
        }

        internal IEnumerable<BaseLayoutItem> AllItems()
        {
            foreach (var item in Items)
            {
                yield return item;
                var group = item as LayoutGroup;
                if (group != null)
                    foreach (var inner in group.AllItems())
                        yield return inner;
            }
        }

        internal override void Paint(Graphics g, Rectangle rect, Font font, Color color)
        {
            if (!GroupBordersVisible)
                return;
            var frame = rect;
            frame.Inflate(-1, -1);
            var captionHeight = TextVisible ? (AppearanceItemCaption.Font ?? font).Height + 4 : 0;
            using (var pen = new Pen(SystemColors.ControlDark))
                g.DrawRectangle(pen, frame.X, frame.Y, Math.Max(0, frame.Width - 1), Math.Max(0, frame.Height - 1));
            if (captionHeight > 0)
                DrawCaption(g, new Rectangle(frame.X + 4, frame.Y, Math.Max(0, frame.Width - 8), captionHeight), font, color, HorzAlignment.Near);
        }
    }

    public class LayoutControlGroup : LayoutGroup
    {
    }
}
