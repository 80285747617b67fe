// Stand-in for DevExpress WinForms: bar manager, bar items and popup menus (DevExpress.XtraBars).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command of a bar or menu: its caption, and the ItemClick it raises.</summary>
    public class BarItem : Component
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Caption { get; set; } = string.Empty;
        public bool Enabled { get; set; } = true;

        public event ItemClickEventHandler ItemClick;

        internal void PerformClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarItems : Collection<BarItem>
    {
        public void AddRange(BarItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    /// <summary>An area of a form where bars dock; the stand-in shows no bars, so it stays empty and takes no space.</summary>
    public class BarDockControl : Control
    {
        public BarDockControl()
        {
            Size = Size.Empty;
            TabStop = false;
        }

        public BarManager Manager { get; set; }
    }

    public class BarDockControls : Collection<BarDockControl>
    {
    }

    /// <summary>Owns the bar items of a form and the menus that show them.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager()
        {
        }

        public BarManager(IContainer container) : this()
        {
            container?.Add(this);
        }

        public BarDockControls DockControls { get; } = new BarDockControls();
        public BarItems Items { get; } = new BarItems();
        public Control Form { get; set; }
        public int MaxItemId { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A link of an item into a menu.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
        {
            Item = item;
        }

        internal BarItem Item { get; }
    }

    public class LinksInfo : Collection<LinkPersistInfo>
    {
        public void AddRange(LinkPersistInfo[] links)
        {
            foreach (var link in links)
                Add(link);
        }
    }

    /// <summary>A context menu of bar items, shown in a ContextMenuStrip; choosing an entry raises the item's ItemClick.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip strip;

        public PopupMenu()
        {
        }

        public PopupMenu(IContainer container) : this()
        {
            container?.Add(this);
        }

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Shows the menu at a screen point.</summary>
        public void ShowPopup(Point point)
        {
            strip?.Dispose();
            strip = new ContextMenuStrip();
            foreach (var link in LinksPersistInfo)
            {
                var item = link.Item;
                if (item == null)
                    continue;
                var entry = new ToolStripMenuItem(string.IsNullOrEmpty(item.Caption) ? item.Name : item.Caption) { Enabled = item.Enabled };
                entry.Click += (s, e) => item.PerformClick();
                strip.Items.Add(entry);
            }
            strip.Show(point);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                strip?.Dispose();
            base.Dispose(disposing);
        }
    }
}
