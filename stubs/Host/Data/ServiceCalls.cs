// Stand-in for the back-office host's server-call plumbing (Brarovo.Data.IServiceMethodCall,
// Brarovo.UI.Common.AsyncCallHelper). The servers here are in-process, so a call runs at once.
using System;
using System.Windows.Forms;
using Brarovo.BackApi.Core.BackgroundTask;
using log4net;

namespace Brarovo.Data
{
    public interface IServiceMethodCall<T>
    {
        T CallSync();

        /// <summary>The in-process servers answer at once, so the timeout is never reached.</summary>
        T CallSync(TimeSpan timeout);

        /// <summary>Runs the call as a background task; the answer, or no value where the server failed.</summary>
        BackgroundCallResult<T> BackgroundCall(IBackgroundTaskContext context, bool showError);

        /// <summary>Runs the call in the background; onResult gets the answer, onFinished (error, exception) is called last.</summary>
        void CallAsync(Action<T> onResult, Action<bool, Exception> onFinished);
    }

    public sealed class ServiceMethodCall<T> : IServiceMethodCall<T>
    {
        private readonly Func<T> call;

        public ServiceMethodCall(Func<T> call) { this.call = call; }

        public T CallSync() => call();

        public T CallSync(TimeSpan timeout) => call();

        public BackgroundCallResult<T> BackgroundCall(IBackgroundTaskContext context, bool showError)
        {
            try
            {
                return new BackgroundCallResult<T>(true, call());
            }
            catch (Exception e)
            {
                LogManager.GetLogger(typeof(ServiceMethodCall<T>)).Warn("Server call failed", e);
                return new BackgroundCallResult<T>(false, default(T));
            }
        }

        /// <summary>Runs the call in the background, as the host's client does.</summary>
        public void CallAsync(Action<T> onResult, Action<bool, Exception> onFinished)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(state => Run(onResult, onFinished));
        }

        private void Run(Action<T> onResult, Action<bool, Exception> onFinished)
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

    /// <summary>The answer of a background server call.</summary>
    public sealed class BackgroundCallResult<T>
    {
        public BackgroundCallResult(bool hasValue, T value)
        {
            HasValue = hasValue;
            Value = value;
        }

        public bool HasValue { get; }

        public T Value { get; }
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
