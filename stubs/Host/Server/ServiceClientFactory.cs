// Stand-in for the back-office host's clients of the back-office server (Brarovo.Data.ServiceClientFactory):
// each service answers from the in-memory BackOfficeServer.
using Brarovo.Server;

namespace Brarovo.Data
{
    public static class ServiceClientFactory
    {
        public static BrarovoSetupService BrarovoSetupService { get; } = new BrarovoSetupService();
    }

    public sealed class BrarovoSetupService
    {
        private static ServerSetup Setup => BackOfficeServer.Instance.Setup;

        public IServiceMethodCall<bool> IsEnableToSaveDeliveryWithoutTerminal() =>
            new ServiceMethodCall<bool>(() => Setup.EnableToSaveDeliveryWithoutTerminal);

        public IServiceMethodCall<bool> IsEnableToCreateDeliveryWithoutCustomer() =>
            new ServiceMethodCall<bool>(() => Setup.EnableToCreateDeliveryWithoutCustomer);

        public IServiceMethodCall<int> GetDeliveryListUpdateCooldownSec() =>
            new ServiceMethodCall<int>(() => Setup.DeliveryListUpdateCooldownSec);
    }
}
