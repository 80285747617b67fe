/*
 * Gives the WinForms WebBrowser a custom site that implements IOleCommandTarget, through which the
 * hosted browser can send OLE commands to the host. For OLECMDID_SHOWSCRIPTERROR, both QueryStatus
 * and Exec return S_OK and do nothing else. Any other command gets OLECMDERR_E_UNKNOWNGROUP.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.DeliveryCourier
{
    /// <summary>
    /// Обертка для отключения вывода ошибок JavaScript.
    /// </summary>
    public class WebBrowserEx : WebBrowser
    {
        public WebBrowserEx()
        {
            ScriptErrorsSuppressed = false;
        }

        /// <summary>
        /// WebBrowser calls this when it creates its site, so every instance uses
        /// FocusWebBrowserSite.
        /// </summary>
        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            return new FocusWebBrowserSite(this);
        }

        /// <summary>
        /// Сайт браузера, подавляющий показ ошибок скриптов
        /// </summary>
        protected class FocusWebBrowserSite : WebBrowserSite, NativeMethods.IOleCommandTarget
        {
            private const int OLECMDID_SHOWSCRIPTERROR = 40;
            private const int S_OK = 0;
            private const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);

            public FocusWebBrowserSite(WebBrowserEx webBrowser) : base(webBrowser) { }

            public int QueryStatus(ref Guid pguidCmdGroup, int cCmds, NativeMethods.OLECMD prgCmds, IntPtr pCmdText)
            {
                // Only the single OLECMD passed is checked. cCmds, pguidCmdGroup and pCmdText are
                // not read, so the id matches in any command group.
                if (OLECMDID_SHOWSCRIPTERROR == prgCmds.cmdID)
                {
                    return S_OK;
                }

                return OLECMDERR_E_UNKNOWNGROUP;
            }

            public int Exec(ref Guid pguidCmdGroup, int nCmdID, int nCmdexecopt, object[] pvaIn, int pvaOut)
            {
                if (OLECMDID_SHOWSCRIPTERROR == nCmdID)
                {
                    return S_OK;
                }
                return OLECMDERR_E_UNKNOWNGROUP;
            }
        }
    }
}
