/*
 * Grid context menu factory for delivery orders: edit becomes "view delivery", delete becomes
 * force close, and the other items are inherited from DefaultMenuItemsFactory.
 */
using System.Windows.Forms;
using Brarovo.UI.Common.Controls.BrarovoGrid;

namespace Brarovo.Plugin.Delivery
{
    internal class DeliveryOrdersMenuItemsFactory : DefaultMenuItemsFactory
    {
        public override ToolStripMenuItem CreateEditItem()
        {
            return new BrarovoGridToolStripMenuItem(Properties.Resources.ViewDelivery, ActionType.Edit);
        }

        public override ToolStripMenuItem CreateDeleteItem()
        {
            return new BrarovoGridToolStripMenuItem(Properties.Resources.ForceClose, ActionType.ForceClose);
        }
    }
}
