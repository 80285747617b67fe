// Stand-in for the back-office server: an in-memory server holding the reference data read at
// start from HostData.json (beside the host's binaries) and what the plug-in saves into it.
using System;
using System.IO;
using Newtonsoft.Json;

namespace Brarovo.Server
{
    public sealed class BackOfficeServer
    {
        private static readonly Lazy<BackOfficeServer> instance = new Lazy<BackOfficeServer>(Load);

        public static BackOfficeServer Instance => instance.Value;

        public ServerSetup Setup { get; set; } = new ServerSetup();

        private static BackOfficeServer Load()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData.json");
            return JsonConvert.DeserializeObject<BackOfficeServer>(File.ReadAllText(path));
        }
    }

    /// <summary>The server's delivery settings.</summary>
    public sealed class ServerSetup
    {
        public bool EnableToSaveDeliveryWithoutTerminal { get; set; }

        public bool EnableToCreateDeliveryWithoutCustomer { get; set; }

        public int DeliveryListUpdateCooldownSec { get; set; }
    }
}
