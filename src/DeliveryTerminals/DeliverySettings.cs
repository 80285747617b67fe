using System;
using Brarovo.Data;
using Brarovo.Framework.Plugin;

namespace Brarovo.Plugin.Delivery.DeliveryTerminals
{
    /// <summary>
    /// Настройки доставки, от которых зависит меню плагина
    /// </summary>
    internal static class DeliverySettings
    {
        /// <summary>
        /// Conditions the delivery menu items are shown under; each reads the setup when asked.
        /// </summary>
        public static class DeliveryMenuItemVisibleConditions
        {
            /// <summary>
            /// Call-centre items (orders, stop list): the back office works as a call centre.
            /// </summary>
            public static readonly IMenuItemVisibleCondition CallCenterItemsVisibleCondition =
                new MenuItemVisibleCondition(() => CafeSetup.INSTANCE.IsCallCenter);

            /// <summary>
            /// Delivery items (the group, terminals): the back office serves deliveries.
            /// </summary>
            public static readonly IMenuItemVisibleCondition DeliveryItemsVisibleCondition =
                new MenuItemVisibleCondition(() => CafeSetup.INSTANCE.DeliveryEnabled);
        }

        private sealed class MenuItemVisibleCondition : IMenuItemVisibleCondition
        {
            private readonly Func<bool> isVisible;

            public MenuItemVisibleCondition(Func<bool> isVisible)
            {
                this.isVisible = isVisible;
            }

            public bool IsVisible => isVisible();
        }
    }
}
