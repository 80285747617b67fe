using Xunit;

// The plug-in's singletons and the in-memory servers are shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brarovo.Plugin.Delivery.Tests
{
    /// <summary>
    /// A test of code that runs inside the back office: as the host does at start, its server's data is
    /// loaded before the plug-in's code runs.
    /// </summary>
    public abstract class HostTest
    {
        static HostTest()
        {
            Brarovo.Server.BackOfficeServer.Start();
        }
    }
}
