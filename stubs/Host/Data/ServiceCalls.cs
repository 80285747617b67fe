// Stand-in for the back-office host's server-call plumbing (Brarovo.Data.IServiceMethodCall,
// Brarovo.UI.Common.AsyncCallHelper). The servers here are in-process, so a call runs at once.
using System;
using System.Windows.Forms;
using log4net;

namespace Brarovo.Data
{
    public interface IServiceMethodCall<T>
    {
        T CallSync();

        /// <summary>Runs the call; onResult gets the answer, onFinished (error, exception) is called last.</summary>
        void CallAsync(Action<T> onResult, Action<bool, Exception> onFinished);
    }

    public sealed class ServiceMethodCall<T> : IServiceMethodCall<T>
    {
        private readonly Func<T> call;

        public ServiceMethodCall(Func<T> call) { this.call = call; }

        public T CallSync() => call();

        public void CallAsync(Action<T> onResult, Action<bool, Exception> onFinished)
        {
            T result;
            try
            {
                result = call();
            }
            catch (Exception e)
            {
                onFinished?.Invoke(true, e);
                return;
            }
            onResult?.Invoke(result);
            onFinished?.Invoke(false, null);
        }
    }
}

namespace Brarovo.UI.Common
{
    using Brarovo.Data;

    public class AsyncCallHelper<T>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AsyncCallHelper<T>));

        public AsyncCallHelper() { }

        public AsyncCallHelper(IWin32Window owner) { }

        public T Value { get; private set; }

        public Exception Exception { get; private set; }

        /// <summary>Makes the call; false (with Exception set) where the server failed.</summary>
        public bool Call(IServiceMethodCall<T> call)
        {
            try
            {
                Value = call.CallSync();
                Exception = null;
                return true;
            }
            catch (Exception e)
            {
                Log.Warn("Server call failed", e);
                Exception = e;
                return false;
            }
        }
    }
}
