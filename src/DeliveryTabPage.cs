/*
 * Tab page for delivery orders that builds its grid only after securing a licensed connection, and
 * wires that grid to a controller over the shared order and exchange-state repositories. Load,
 * focus and lost-focus events are forwarded to the grid, and closing the page releases the
 * connection.
 */
using System.Windows.Forms;
using Brarovo.Common.Licensing;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery
{
    sealed class DeliveryTabPage : BaseTabPage
    {
        public DeliveryTabPage() :
            base(Properties.Resources.Deliveries, 512)
        {
        }

        public override UserControl CreateControl()
        {
            // No control is created when the connection check fails; CreateControl then returns
            // null.
            if (!ConnectionCheckHelper.CheckExistingConnectionOrGetNew(1400))
                return null;

            return new DeliveryOrderGridControl(new DeliveryController(DeliveryOrderRepository.Instance, DeliveryExchangeStateRepository.Instance));
            
        }

        public override string GetTabPageName()
        {
            return Properties.Resources.Deliveries;
        }

        public override string GetTabPageId()
        {
            return PAGE_ID;
        }

        /// <summary>
        /// Each handler casts control to DeliveryOrderGridControl, so passing any other control
        /// type throws InvalidCastException.
        /// </summary>
        public override bool LoadData(UserControl control)
        {
            return ((DeliveryOrderGridControl)control).LoadData();
        }

        public override void Focused(UserControl control, bool closing)
        {
            ((DeliveryOrderGridControl)control).OnTabFocused(closing);
        }

        public override void LostFocus(UserControl control)
        {
            ((DeliveryOrderGridControl) control).OnTabLostFocus();
        }

        public override bool Closed(UserControl control)
        {
            // Releases the connection under the same code that CreateControl checked, before the
            // base close logic runs.
            LicenseServiceInstance.ReleaseLicenseConnection(1400);
            return base.Closed(control);
        }

        /// <summary>
        /// Returned by GetTabPageId to identify this page.
        /// </summary>
        internal const string PAGE_ID = "deliveryTabPage";
    }
}
