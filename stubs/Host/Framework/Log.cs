// Stand-in for the back-office host's log4net extensions (Brarovo.Framework.Common.Log).
using log4net;
using log4net.Core;

namespace Brarovo.Framework.Common.Log
{
    public static class LogExtensions
    {
        public static void Trace(this ILog log, object message) =>
            log.Logger.Log(typeof(LogExtensions), Level.Trace, message, null);
    }
}
