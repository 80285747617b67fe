/*
 * Tab page for delivery stop lists. CreateControl builds a controller over
 * StopListRepository.Instance, a new model and the grid control that uses both, then calls
 * InitializeControl on it. LoadData hands loading to that control and reports success.
 */
using System.Windows.Forms;
using Brarovo.Common.Licensing;
using Brarovo.Framework.UI.Common;
using Brarovo.Licensing.Common.DataModel;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.DeliveryStopList
{
    /// <summary>
    /// Класс вкладки со списком стоп-листов доставки
    /// </summary>
    internal class DeliveryStopListTabPage : BaseTabPage
    {
        private const string PAGE_ID = "DeliveryStopListTabPage";

        /// <summary>
        /// Конструктор вкладки со списком стоп-листов доставки
        /// </summary>
        public DeliveryStopListTabPage() : base(
            Resources.DeliveryStopList, 515)
        { }

        public override UserControl CreateControl()
        {
            // Without the Delivery license module, no control is built and null is returned.
            if (!LicenseServiceInstance.Instance.IsModulePresent(BrarovoServerModule.Delivery))
            {
                return null;
            }

            DeliveryStopListController controller = new DeliveryStopListController(StopListRepository.Instance);
            DeliveryStopListModel model = new DeliveryStopListModel();
            DeliveryStopListGridControl view = new DeliveryStopListGridControl(controller, model);
            view.InitializeControl();
            return view;
        }

        public override string GetTabPageId() => PAGE_ID;

        public override bool LoadData(UserControl control)
        {
            ((DeliveryStopListGridControl)control).LoadData();
            return true;
        }
    }
}
