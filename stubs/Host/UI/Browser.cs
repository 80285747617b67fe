// Stand-in for the embedded web browser (Brarovo.CefGlue: BrarovoCefWebBrowser, ChromiumBrowserService) and the host's COM declarations for browser sites (Brarovo.Framework.Common.NativeMethods): a renderer that holds the page text, the scripts run and the page's callbacks, and draws nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;

namespace Brarovo.CefGlue
{
    /// <summary>The browser engine of the host; here it is always ready.</summary>
    public sealed class ChromiumBrowserService
    {
        public static ChromiumBrowserService Instance { get; } = new ChromiumBrowserService();

        public bool IsSuccessfullyInited => true;

        public bool IsCurrentOsSupportedChromiumBrowser => true;
    }

    /// <summary>A browser control: keeps the page it is given, the scripts run in it and the functions the page may call back.</summary>
    public class BrarovoCefWebBrowser : Control
    {
        private readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();
        private readonly List<string> executedScripts = new List<string>();
        private ILog log;

        public bool DisablePopups { get; set; }

        /// <summary>The page shown; a new page drops the scripts run in the old one.</summary>
        public string DocumentText
        {
            get => documentText;
            set
            {
                documentText = value;
                executedScripts.Clear();
            }
        }

        private string documentText;

        /// <summary>The scripts run in the current page, in order.</summary>
        public IReadOnlyList<string> ExecutedScripts => executedScripts.AsReadOnly();

        public void LogErrors(ILog errorLog) => log = errorLog;

        public void SubscribeOnJavsScriptFunctionExecuted(string functionName, Action<string> handler) => callbacks[functionName] = handler;

        public void ExecuteJavaScript(string script) => executedScripts.Add(script);

        /// <summary>The page calls one of its functions (what a click in the page does); one nobody subscribed to is logged.</summary>
        public void RaiseJavaScriptFunction(string functionName, string argument)
        {
            if (callbacks.TryGetValue(functionName, out var handler))
                handler(argument);
            else
                log?.WarnFormat("The page called {0}, which has no handler.", functionName);
        }
    }
}

namespace Brarovo.Framework.Common
{
    /// <summary>The COM declarations the host's browser wrappers use.</summary>
    public static class NativeMethods
    {
        [ComImport, Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IOleCommandTarget
        {
            [PreserveSig]
            int QueryStatus(ref Guid pguidCmdGroup, int cCmds, [In, Out] OLECMD prgCmds, IntPtr pCmdText);

            [PreserveSig]
            int Exec(ref Guid pguidCmdGroup, int nCmdID, int nCmdexecopt, [In, MarshalAs(UnmanagedType.LPArray)] object[] pvaIn, int pvaOut);
        }

        [StructLayout(LayoutKind.Sequential)]
        public class OLECMD
        {
            public int cmdID;

            public int cmdf;
        }
    }
}
