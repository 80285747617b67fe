// Stand-in for the back-office host's command-bound editors (Brarovo.UI.Common.Controls.MVVM.MVVMCheckEdit): a
// check box that applies its new state through its command, and goes back when the command refuses it.
using System;
using DevExpress.XtraEditors;

namespace Brarovo.UI.Common.Controls.MVVM
{
    public class MVVMCheckEdit : CheckEdit
    {
        private bool reverting;

        public MVVMCheckEdit()
        {
            CheckedChanged += OnCheckedChanged;
        }

        /// <summary>Applies the new checked state (a bool); null leaves the state to the bindings alone.</summary>
        public Command Command { get; set; }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (reverting || Command == null)
                return;
            var value = Checked;
            if (Command.CanExecute(value))
            {
                Command.Execute(value);
                return;
            }
            reverting = true;
            try
            {
                Checked = !value;
            }
            finally
            {
                reverting = false;
            }
        }
    }
}
