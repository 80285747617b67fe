// Stand-in for the back-office host's device registry (Brarovo.Framework.Data: DeviceHierarchy and the
// card-processing device type): the device types and the devices registered under each.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;

namespace Brarovo.Framework.Data
{
    /// <summary>A registered device; Driver is the object that talks to it.</summary>
    public class Device : Entity
    {
        public object Driver { get; set; }
    }

    public abstract class DeviceType
    {
        /// <summary>The devices registered under this type (the server stand-in puts them in).</summary>
        internal List<Device> Devices { get; } = new List<Device>();

        public IEnumerable<Device> GetRegisteredDevices() => Devices.ToList();
    }

    public sealed class CardProcessingDeviceType : DeviceType
    {
    }

    public static class DeviceHierarchy
    {
        public static IReadOnlyList<DeviceType> DeviceTypes { get; } = new DeviceType[] { new CardProcessingDeviceType() };
    }
}
