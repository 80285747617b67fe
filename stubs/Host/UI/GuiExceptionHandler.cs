// Stand-in for the back-office host's error window (Brarovo.UI.Common.GuiExceptionHandler): the
// exception is logged and its message shown.
using System;
using System.Windows.Forms;
using log4net;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.UI.Common
{
    public static class GuiExceptionHandler
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GuiExceptionHandler));

        public static void ShowExceptionForm(Exception exception, IWin32Window owner)
        {
            Log.Error("Unhandled error", exception);
            GuiUtil.ShowErrorMessage(owner, exception.Message);
        }
    }
}
