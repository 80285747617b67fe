// Stand-in for the back-office host's message boxes (Brarovo.UI.Common.Helpers.GuiUtil): plain
// WinForms message boxes, and a small dialog where the buttons carry their own texts.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Brarovo.UI.Common.Helpers
{
    public static class GuiUtil
    {
        private const string Caption = "Back office";

        public static void ShowErrorMessage(IWin32Window owner, string text) =>
            MessageBox.Show(owner, text, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);

        public static void ShowInfoMessage(IWin32Window owner, string text, string caption = Caption) =>
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

        /// <summary>A warning; with okOnly it is just shown (OK), otherwise it asks Yes / No.</summary>
        public static DialogResult ShowWarningMessage(IWin32Window owner, string text, bool okOnly) =>
            MessageBox.Show(owner, text, Caption, okOnly ? MessageBoxButtons.OK : MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

        public static DialogResult ShowYesNoMessageBox(IWin32Window owner, string text, string caption = Caption) =>
            MessageBox.Show(owner, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

        /// <summary>Asks Yes / Cancel.</summary>
        public static DialogResult ShowYesCancelMessageBox(IWin32Window owner, string text) =>
            Ask(owner, text, Caption, new Dictionary<DialogResult, string> { { DialogResult.Yes, "Yes" }, { DialogResult.Cancel, "Cancel" } },
                DialogResult.Yes, DialogResult.Cancel);

        public static DialogResult ShowOkCancelMessageBox(IWin32Window owner, string text) =>
            MessageBox.Show(owner, text, Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);

        /// <summary>Asks whether to go on and lose the unsaved changes (Yes) or stay (No).</summary>
        public static DialogResult ContinueWithUnsavedData(IWin32Window owner) =>
            MessageBox.Show(owner, "There are unsaved changes. Continue without saving?", Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

        /// <summary>A question with the given buttons; a button's text comes from buttonTexts when it has one.</summary>
        public static DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, DialogResult[] buttons, MessageBoxIcon icon,
            DialogResult defaultButton, DialogResult cancelButton, Dictionary<DialogResult, string> buttonTexts)
        {
            var named = buttons.Select(b => new KeyValuePair<DialogResult, string>(
                b, buttonTexts != null && buttonTexts.TryGetValue(b, out var t) ? t : b.ToString()));
            return Ask(owner, text, caption, named, defaultButton, cancelButton);
        }

        /// <summary>Yes, No and Cancel under the given texts.</summary>
        public static DialogResult ShowExtraConfirmationDialog(IWin32Window owner, string text, string caption, string yesText, string noText, string cancelText)
        {
            var named = new Dictionary<DialogResult, string>
            {
                { DialogResult.Yes, yesText }, { DialogResult.No, noText }, { DialogResult.Cancel, cancelText },
            };
            return Ask(owner, text, caption, named, DialogResult.Yes, DialogResult.Cancel);
        }

        private static DialogResult Ask(IWin32Window owner, string text, string caption, IEnumerable<KeyValuePair<DialogResult, string>> buttons,
            DialogResult defaultButton, DialogResult cancelButton)
        {
            using (var form = new Form { Text = caption, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent,
                       MinimizeBox = false, MaximizeBox = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink })
            {
                var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
                layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(400, 0) });
                var row = new FlowLayoutPanel { AutoSize = true };
                foreach (var pair in buttons)
                {
                    var button = new Button { Text = pair.Value, DialogResult = pair.Key, AutoSize = true };
                    row.Controls.Add(button);
                    if (pair.Key == defaultButton) form.AcceptButton = button;
                    if (pair.Key == cancelButton) form.CancelButton = button;
                }
                layout.Controls.Add(row);
                form.Controls.Add(layout);
                var result = form.ShowDialog(owner);
                return result == DialogResult.None ? cancelButton : result;
            }
        }
    }
}
