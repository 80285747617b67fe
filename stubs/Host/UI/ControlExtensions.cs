// Stand-in for the back-office host's control threading extensions (Brarovo.UI.Common): running code on a
// control's UI thread.
using System;
using System.Windows.Forms;

namespace Brarovo.UI.Common
{
    public static class ControlThreadingExtensions
    {
        /// <summary>Runs the action on the control's thread, waiting for it; at once where that is the current thread.</summary>
        public static void InvokeIfNeeded(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }

        /// <summary>The function's result, computed on the control's thread.</summary>
        public static T InvokeIfNeeded<T>(this Control control, Func<T> function) =>
            control.InvokeRequired ? (T)control.Invoke(function) : function();

        /// <summary>Runs the action on the control's thread without waiting (at once where that is the current thread).</summary>
        public static void InvokeAction(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action);
            else
                action();
        }
    }
}
