namespace Brarovo.Plugin.Delivery.Configuration
{
    using System;
    using Brarovo.Data;
    using Brarovo.Framework.Common;
    using Brarovo.UI.Common;

    /// <summary>
    /// Настройки доставки, получаемые с сервера.
    /// </summary>
    public class DeliveryBrarovoProperties
    {
        /// <summary>
        /// Lazy property value whether need save delivery order without terminals
        /// </summary>
        private readonly Lazy<bool> isEnableToSaveDeliveryWithoutTerminal = new Lazy<bool>(InitIsEnableToSaveDeliveryWithoutTerminalProperty);

        /// <summary>
        /// Lazy property value whether delivery order can be created without customer.
        /// </summary>
        private readonly Lazy<bool> isEnableToCreateDeliveryWithoutCustomer = new Lazy<bool>(InitIsEnableToCreateDeliveryWithoutCustomerProperty);

        /// <summary>
        /// Lazy property value of delivery list update cooldown in sec
        /// </summary>
        private readonly Lazy<int> deliveryListUpdateCooldownSec = new Lazy<int>(InitDeliveryUpdateCooldownSec);

        /// <summary>
        /// The singleton instance of DeliveryBrarovoProperties.
        /// </summary>
        private static DeliveryBrarovoProperties instance;
        
        private static readonly log4net.ILog Log = LogFactory.Instance.GetLogger<DeliveryBrarovoProperties>();

        /// <summary>
        /// Private so the only instance is the one created by Instance.
        /// </summary>
        private DeliveryBrarovoProperties()
        {
        }

        /// <summary>
        /// Возвращает значение IsEnableToSaveDeliveryWithoutTerminalProperty с сервера.
        /// </summary>
        /// <returns>Значение IsEnableToSaveDeliveryWithoutTerminalProperty с сервера.</returns>
        private static bool InitIsEnableToSaveDeliveryWithoutTerminalProperty()
        {
            var call = new AsyncCallHelper<bool>();
            var methodCall = ServiceClientFactory.BrarovoSetupService.IsEnableToSaveDeliveryWithoutTerminal();

            // Defaults to false, so any call failure means the feature is treated as off.
            var isEnableToSaveDeliveryWithoutTerminal = false;
            try
            {
                call.Call(methodCall);
                isEnableToSaveDeliveryWithoutTerminal = call.Value;
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed; the false default is then cached for good
                // by the Lazy.
                Log.Warn("Can't call BrarovoSetupService.isEnableToSaveDeliveryWithoutTerminal", ex);
            }

            return isEnableToSaveDeliveryWithoutTerminal;
        }

        /// <summary>
        /// Возвращает значение IsEnableToCreateDeliveryWithoutCustomer с сервера.
        /// </summary>
        /// <returns>Значение IsEnableToCreateDeliveryWithoutCustomer с сервера.</returns>
        private static bool InitIsEnableToCreateDeliveryWithoutCustomerProperty()
        {
            var call = new AsyncCallHelper<bool>();
            var methodCall = ServiceClientFactory.BrarovoSetupService.IsEnableToCreateDeliveryWithoutCustomer();
            // Defaults to false, so a failed call means an order cannot be created without a
            // customer.
            var isEnableToCreateDeliveryWithoutCustomer = false;
            try
            {
                call.Call(methodCall);
                isEnableToCreateDeliveryWithoutCustomer = call.Value;
            }
            catch (Exception ex)
            {
                Log.Warn("Can't call BrarovoSetupService.isEnableToCreateDeliveryWithoutCustomer", ex);
            }

            return isEnableToCreateDeliveryWithoutCustomer;
        }

        /// <summary>
        /// Возвращает таймаут обновления списка доставок
        /// </summary>
        /// <returns>Таймаут обновления списка доставок</returns>
        private static int InitDeliveryUpdateCooldownSec()
        {
            var call = new AsyncCallHelper<int>();
            var methodCall = ServiceClientFactory.BrarovoSetupService.GetDeliveryListUpdateCooldownSec();
            // A failed call leaves 0, and that value stays cached until the instance is recreated.
            var deliveryUpdateCooldown = 0;
            try
            {
                call.Call(methodCall);
                deliveryUpdateCooldown = call.Value;
            }
            catch (Exception ex)
            {
                Log.Warn("Can't call BrarovoSetupService.deliveryUpdateCooldown", ex);
            }

            return deliveryUpdateCooldown;
        }

        /// <summary>
        /// Gets the singleton instance of DeliveryBrarovoProperties.
        /// </summary>
        public static DeliveryBrarovoProperties Instance => instance ?? (instance = new DeliveryBrarovoProperties());

        /// <summary>
        /// Окно редактирования разрешено сохранять без выбранного Терминала.
        /// </summary>
        public bool IsEnableToSaveDeliveryWithoutTerminal => isEnableToSaveDeliveryWithoutTerminal.Value;

        /// <summary>
        /// Разрешено создавать доставку без клиента.
        /// </summary>
        public bool IsEnableToCreateDeliveryWithoutCustomer => isEnableToCreateDeliveryWithoutCustomer.Value;

        /// <summary>
        /// Таймаут обновления списка доставок
        /// </summary>
        public int DeliveryListUpdateCooldownSec => deliveryListUpdateCooldownSec.Value;
    }
}
