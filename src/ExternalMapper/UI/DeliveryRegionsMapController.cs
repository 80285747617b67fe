/*
 * Handles the delivery-region map. A click selects the terminal with the clicked id among the
 * model's terminals filtered by the current conception. Cancel asks before discarding unsaved
 * changes. Init must supply the parent window before OnCancel can show its prompt.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.Plugin.Delivery.ExternalMapper.UI
{
    internal sealed class DeliveryRegionsMapController
    {
        private readonly IDeliveryRegionsMapModel model;
        private IWin32Window parentWindow;

        public DeliveryRegionsMapController(IDeliveryRegionsMapModel model)
        {
            if (model == null) throw new ArgumentNullException("model");
            this.model = model;
        }

        public void Init(IWin32Window parentWindow)
        {
            if (parentWindow == null) throw new ArgumentNullException("parentWindow");
            this.parentWindow = parentWindow;
        }

        /// <summary>
        /// Обрабатывает событие выбора зоны доставки на карте.
        /// </summary>
        public bool OnDeliveryTerminalSelectedByClickOnMap(Guid selectedDeliveryTerminalId)
        {
            // An unknown id, or one filtered out, leaves the selection unchanged and returns
            // false.
            var terminal = model.FilteredByCurrentConceptionTerminals.FirstOrDefault(t => t.Id == selectedDeliveryTerminalId);
            if (terminal != null)
            {
                model.SelectedTerminal = terminal;
                return true;
            }
            return false;
        }

        public bool OnCancel()
        {
            // Cancelling is allowed when nothing changed, or when the user answers Yes to
            // discarding the changes.
            if (model.IsChanged && GuiUtil.ContinueWithUnsavedData(parentWindow) != DialogResult.Yes) return false;
            return true;
        }
    }
}
