// Stand-in for the back-office host's UI helpers (Brarovo.UI.Common.Helpers): key messages as key events, a
// customer's name with surname, pausing a control's painting, and the saved column layout of a tree list.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace Brarovo.UI.Common.Helpers
{
    public static class KeyMessagesTrapper
    {
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        /// <summary>The key a key-down message is about, with the modifier keys held; null for any other message.</summary>
        public static KeyEventArgs ConvertMessageToKeyArg(Message message, Keys modifierKeys)
        {
            if (message.Msg != WM_KEYDOWN && message.Msg != WM_SYSKEYDOWN)
                return null;
            var key = (Keys)(message.WParam.ToInt64() & (long)Keys.KeyCode);
            return new KeyEventArgs(key | modifierKeys);
        }
    }

    public static class NameSurnameFormatHelper
    {
        /// <summary>"Name Surname", leaving out a missing part.</summary>
        public static string NameWithSurname(this string name, string surname) =>
            string.Join(" ", new[] { name, surname }).Trim();
    }

    /// <summary>Stops and resumes a control's painting (while it is filled in bulk).</summary>
    public static class ControlRedraw
    {
        public static void DisableRedraw(Control control) => control?.SuspendLayout();

        public static void EnableRedraw(Control control)
        {
            if (control == null)
                return;
            control.ResumeLayout(true);
            control.Invalidate(true);
        }
    }

    /// <summary>Keeps a tree list's column widths in a file ("name=width" lines): read now, written when the list closes.</summary>
    public class BaseLayoutSaveHelper
    {
        private readonly TreeList treeList;
        private readonly string layoutPath;

        public BaseLayoutSaveHelper(TreeList treeList, string layoutPath)
        {
            this.treeList = treeList ?? throw new ArgumentNullException(nameof(treeList));
            this.layoutPath = layoutPath;
            if (File.Exists(layoutPath))
            {
                foreach (var line in File.ReadAllLines(layoutPath))
                {
                    var parts = line.Split('=');
                    var column = parts.Length == 2 ? treeList.Columns.Cast<TreeListColumn>().FirstOrDefault(c => c.Name == parts[0]) : null;
                    if (column != null && int.TryParse(parts[1], out var width))
                        column.Width = width;
                }
            }
            treeList.HandleDestroyed += OnHandleDestroyed;
        }

        /// <summary>Stops keeping the tree list's layout.</summary>
        public void UnsubscribeTreeList() => treeList.HandleDestroyed -= OnHandleDestroyed;

        private void OnHandleDestroyed(object sender, EventArgs e) =>
            File.WriteAllLines(layoutPath, treeList.Columns.Cast<TreeListColumn>().Select(c => c.Name + "=" + c.Width));
    }
}
