/*
 * Opens delivery order editing tabs through one shared instance. Each request goes through
 * AddNewDeliveryOrderTab, whether it is a new order, an existing order, a conflicted order or its
 * drafts. That method builds an edit record with DeliveryOrderBuilder, creates a
 * DeliveryEditController, sets up prices and the stop list, fetches terminal workload, and hands a
 * pooled or new DeliveryOrderEditControl to ShowDeliveryOrder. Existing orders and drafts are
 * keyed by their id string, so one that is already open is selected instead of loaded again.
 * Closing goes through TabClosingHandler, which returns non-draft controls to the pool and logs
 * out of the PBX once no delivery edit tab remains. The PBX login is tracked by the shared
 * isPbxInitialized flag.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using Brarovo.Framework.Common;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.DeliveryTerminals;
using Brarovo.Plugin.Delivery.ExternalMapper.UI;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Helpers;
using Brarovo.Data;
using Brarovo.Framework.Data;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.BRDCustomers.Cities;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using System.Linq;
using Brarovo.Plugin.Delivery.Delivery;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.BraratroCard5;
using Brarovo.UI.BraratroCard5;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Класс, отвечающий за открытие вкладок редактирования доставки
    /// </summary>
    internal sealed class DeliveryOrderTabManager
    {
        /// <summary>
        /// Created eagerly at type initialization, so the constructor reads
        /// DeliveryEditControlCacheMaxSize from configuration at that moment.
        /// </summary>
        private static readonly DeliveryOrderTabManager instance = new DeliveryOrderTabManager();

        /// <summary>
        /// Инстанс менеджера
        /// </summary>
        public static DeliveryOrderTabManager Instance { get { return instance; } }

        /// <summary>
        /// These repository singletons are passed into every DeliveryOrderBuilder and
        /// DeliveryEditController this manager creates, so all tabs share them.
        /// </summary>
        private readonly DeliveryOrderRepository deliveryOrderRepository = DeliveryOrderRepository.Instance;
        private readonly DeliveryExchangeStateRepository deliveryExchangeStateRepository = DeliveryExchangeStateRepository.Instance;
        private readonly DeliveryTerminalRepository deliveryTerminalRepository = DeliveryTerminalRepository.Instance;
        private readonly PriceListsRepository priceListsRepository = PriceListsRepository.Instance;
        private readonly CitiesRepository citiesRepository = CitiesRepository.Instance;
        private readonly StopListRepository stopListRepository = StopListRepository.Instance;

        private readonly BraratroCard5ServiceFacade braratroCard5ServiceFacade = BraratroCard5ServiceFacade.Instance;
        private readonly BraratroCard5LicenseManager braratroCard5LicenseManager = BraratroCard5LicenseManager.Instance;

        /// <summary>
        /// Reuses edit controls between tabs; TabClosingHandler returns only controls of non-draft
        /// orders to it.
        /// </summary>
        private readonly DeliveryOrderEditControlPool controlPool;

        private readonly IDeliveryStreetAddressRepository deliveryStreetAddressRepository = DeliveryStreetAddressRepository.Instance;

        /// <summary>
        /// Set by the background task once PbxManager.Login returns, and cleared when the last
        /// delivery edit tab closes.
        /// </summary>
        private bool isPbxInitialized;

        #region Public methods

        private DeliveryOrderTabManager()
        {
            // The generator ignores the record and binds the given controller to a new control; a
            // control taken from the pool is returned as is, without calling the generator.
            controlPool = new DeliveryOrderEditControlPool((controller, record) => new DeliveryOrderEditControl(controller, this), DeliveryConfiguration.Instance.DeliveryEditControlCacheMaxSize);
        }

        /// <summary>
        /// All new-order overloads end here with the standard new-delivery caption and no model
        /// initializer, so AddNewDeliveryOrderTab uses its default price and stop-list setup.
        /// </summary>
        private void AddNewDeliveryOrder(Func<DeliveryOrderBuilder, DeliveryOrderEditRecord> modelResolver)
        {
            AddNewDeliveryOrderTab(Properties.Resources.NewDelivery, modelResolver);
        }

        /// <summary>
        /// Добавление новой доставки.
        /// </summary>
        public void AddNewDeliveryOrder(bool isAnonymousGuest = false)
        {
            AddNewDeliveryOrder(builder => builder.CreateNewDeliveryOrderEditRecord(isAnonymousGuest));
        }

        /// <summary>
        /// Добавление новой доставки.
        /// </summary>
        /// <param name="searchString">Номер телефона</param>
        public void AddNewDeliveryOrder(string searchString)
        {
            AddNewDeliveryOrder(builder => builder.CreateNewDeliveryOrderEditRecord(searchString));
        }

        /// <summary>
        /// Добавление новой доставки для существующего в базе гостя
        /// </summary>
        /// <param name="customer">Гость</param>
        /// <param name="searchString">Номер телефона</param>
        public void AddNewDeliveryOrder(Customer customer, string searchString = null)
        {
            // A blacklisted customer opens a tab only if the warning is answered Yes; any other
            // answer returns without building a record.
            if (customer == null) throw new ArgumentNullException("customer");

            if (customer.BlackListInfo != null && customer.BlackListInfo.InBlackList)
            {
                var message = string.Format(Properties.Resources.CustomerIsInBlackListContinueConfirmationFormat,
                    NameSurnameFormatHelper.NameWithSurname(customer.Name, customer.Surname),
                    customer.BlackListInfo.BlackListReason);

                var dialogResult = GuiUtil.ShowWarningMessage(MainFormInstance.MainForm, message, false);
                if (dialogResult != DialogResult.Yes) return;
            }
            AddNewDeliveryOrder(builder => builder.CreateNewDeliveryOrderEditRecord(customer, searchString));
        }

        /// <summary>
        /// Выполняет открытие окна редактирования доставки по заданному идентификатору.
        /// </summary>
        /// <param name="deliveryId">Идентификатор редактируемого заказа</param>
        public void EditDeliveryOrder(Guid deliveryId)
        {
            // The tab id is the delivery Guid as a string, the same key OpenExistingDeliveryOrder
            // and CloseDeliveryTabPage use. A second request only focuses the open tab, before any
            // loading or operator assignment.
            var tabId = deliveryId.ToString();
            if (TabManager.INSTANCE.ContainsTab(tabId))
            {
                TabManager.INSTANCE.SelectPageById(tabId);
                return;
            }

            // A null result means the order could not be loaded; the user gets an error and no tab
            // opens.
            var deliveryOrder = deliveryOrderRepository.Load(deliveryId);

            if (deliveryOrder == null)
            {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Properties.Resources.CannotLoadDelivery);
                return;
            }

            // When the order has no operator, the order returned by the repository's assignment
            // replaces the loaded one. This happens before the viewed event and the other-operator
            // check below.
            deliveryOrder = AssignDeliveryOperatorIfNeeded(deliveryId, deliveryOrder);

            // The viewed event is sent synchronously, so it completes before the prompt or the
            // tab.
            DeliveryServiceClientFactory.DeliveryOrderEventsService.FireDeliveryOrderViewed(deliveryOrder).CallSync();

            var deliveryDisplayStatus = DeliveryOrderDisplayStatus.GetDeliveryOrderDisplayStatus(deliveryOrder);
            // The prompt appears only for unprocessed or unconfirmed orders held by an operator
            // other than the current user; only a No answer cancels opening.
            if (deliveryDisplayStatus.In(DeliveryOrderDisplayStatus.Unprocessed, DeliveryOrderDisplayStatus.Unconfirmed)
                && deliveryOrder.DeliveryOperator != null
                && !Equals(deliveryOrder.DeliveryOperator, ServerSession.CurrentSession.GetCurrentUser()))
            {
                var message = string.Format(Properties.Resources.DeliveryOrderOpenAnotherOperator, deliveryOrder.DeliveryOperator.NameLocal);
                if (GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, message) == DialogResult.No)
                {
                    return;
                }
            }

            // Both branches open the order the same way and differ only in caption; orders without
            // a number get a caption without one.
            if (deliveryOrderRepository.IsConflictedDelivery(deliveryId))
            {
                var caption = deliveryOrder.DeliveryNumber != null
                    ? string.Format(Properties.Resources.DeliveryOrderConflictTabCaption, deliveryOrder.GetDeliveryNumberWrapper())
                    : Properties.Resources.DeliveryOrderWithoutNumberConflictTabCaption;
                OpenExistingDeliveryOrder(deliveryOrder, caption);
            }
            else
            {
                var caption = deliveryOrder.DeliveryNumber != null
                    ? string.Format(Properties.Resources.DeliveryEditTitle, deliveryOrder.GetDeliveryNumberWrapper())
                    : Properties.Resources.DeliveryWithoutNumberEditTitle;
                OpenExistingDeliveryOrder(deliveryOrder, caption);
            }
        }

        private DeliveryOrder AssignDeliveryOperatorIfNeeded(Guid deliveryId, DeliveryOrder deliveryOrder)
        {
            // Only an order with no operator is replaced by the repository's result; otherwise the
            // given order is returned unchanged.
            if (deliveryOrder.DeliveryOperator == null)
            {
                return deliveryOrderRepository.AssignDeliveryOperator(deliveryId);
            }
            return deliveryOrder;
        }

        /// <summary>
        /// Закрытие вкладки редактирования доставки.
        /// Если редактировался черновик или конфликта нет, закрывается только эта вкладка, иначе закрываются и вкладки черновиков.
        /// </summary>
        public void CloseDeliveryTabPage(DeliveryOrderEditRecord record)
        {
            // The condition reduces to "draft or no conflict", and then only this tab closes. A
            // non-draft order in conflict also closes every open tab of its drafts.
            if (record.IsDraft || (!record.IsDraft && !record.HasConflict))
            {
                TabManager.INSTANCE.DeleteTab(record.DeliveryId.ToString());
                return;
            }
            var sourceDeliveryId = record.DeliveryId;
            // Drafts are read before the source tab is deleted; DeleteTabIfExists tolerates drafts
            // whose tabs were never opened.
            var deliveryDrafts = deliveryOrderRepository.GetDeliveryOrderDrafts(sourceDeliveryId);
            TabManager.INSTANCE.DeleteTab(sourceDeliveryId.ToString());
            foreach (var draft in deliveryDrafts)
            {
                TabManager.INSTANCE.DeleteTabIfExists(draft.Id.ToString());
            }

        }

        /// <summary>
        /// Used by EditDeliveryOrder and OpenDeliveryOrderDrafts. The initializer replaces the
        /// default setup: beyond prices and stop list it recalculates change, refreshes item
        /// stop-list status for the order's terminal, and starts an async BraratroCard5 update when
        /// that controller exists.
        /// </summary>
        private void OpenExistingDeliveryOrder(AbstractDeliveryOrder deliveryOrder, string deliveryTabCaption)
        {
            var tabId = deliveryOrder.Id.ToString();
            // Checked again here because drafts reach this method directly, not through
            // EditDeliveryOrder.
            if (TabManager.INSTANCE.ContainsTab(tabId))
            {
                TabManager.INSTANCE.SelectPageById(tabId);
                return;
            }

            AddNewDeliveryOrderTab(deliveryTabCaption,
                builder => builder.CreateDeliveryOrderEditRecord(deliveryOrder),
                (record, controller) =>
                {
                    controller.InitializePrices(record);
                    record.RecalculateChangeSum();
                    // The stop list is refreshed before item statuses are computed against it.
                    stopListRepository.Update(false);
                    controller.UpdateItemRecordsStopListStatus(record.ItemRecords, record.DeliveryTerminal);

                    if (controller.BraratroCard5Controller != null)
                    {
                        controller.BraratroCard5Controller.UpdateAsync(record, false);
                    }
                });
        }

        public void OpenDeliveryOrderDrafts(Guid sourceDeliveryId)
        {
            // Unlike the other tab checks, selecting an open source tab does not return; its
            // drafts are still opened below.
            var tabId = sourceDeliveryId.ToString();
            if (TabManager.INSTANCE.ContainsTab(tabId))
            {
                TabManager.INSTANCE.SelectPageById(tabId);
            }
            IReadOnlyCollection<DeliveryOrderDraft> drafts = deliveryOrderRepository.GetDeliveryOrderDrafts(sourceDeliveryId);

            // No drafts gives an error and opens nothing, although an open source tab may already
            // have been selected.
            if (drafts.Count == 0)
            {
                GuiUtil.ShowErrorMessage(MainFormInstance.MainForm, Properties.Resources.DeliveryDoesntContainsDrafts);
                return;
            }
            foreach (var draft in drafts)
            {
                var caption = draft.DeliveryNumber != null
                    ? string.Format(Properties.Resources.DeliveryDraftTabCaption, draft.GetDeliveryNumberWrapper())
                    : Properties.Resources.DeliveryWithoutNumberDraftTabCaption;

                // Each draft goes through OpenExistingDeliveryOrder, so a draft whose tab is
                // already open is only selected.
                OpenExistingDeliveryOrder(draft, caption);
            }
        }
        #endregion

        #region Private methods

        private void AddNewDeliveryOrderTab(string tabCaption,
            Func<DeliveryOrderBuilder, DeliveryOrderEditRecord> modelResolver,
            Action<DeliveryOrderEditRecord, DeliveryEditController> modelInitializer = null)
        {
            // When delivery restrictions are not initialized, nothing opens and no message is
            // shown.
            if (!Brarovo.Data.DeliveryRestrictions.CheckInitialized()) return;

            // The license manager is told of each opening while the setting is enabled;
            // TabClosingHandler sends the matching OnTabClosing.
            if (BraratroCard51SettingsRepository.Instance.IsEnabled)
            {
                braratroCard5LicenseManager.OnTabOpening();
            }

            var builder = new DeliveryOrderBuilder(deliveryOrderRepository, deliveryExchangeStateRepository, deliveryTerminalRepository, deliveryStreetAddressRepository);
            // The resolver decides which kind of record is built: new, for a customer, from a
            // phone number, or from an existing order or draft.
            var record = modelResolver(builder);
            // The controller needs record.WasBraratroCard5Applied, so the record must be built
            // first.
            var viewController = new DeliveryEditController(deliveryOrderRepository, stopListRepository, deliveryExchangeStateRepository,
                deliveryTerminalRepository, priceListsRepository, citiesRepository, braratroCard5ServiceFacade, braratroCard5LicenseManager, deliveryStreetAddressRepository, record.WasBraratroCard5Applied);
            // A supplied initializer replaces the default entirely, so it must do its own price
            // and stop-list setup.
            if (modelInitializer != null)
                modelInitializer(record, viewController);
            else
            {
                viewController.InitializePrices(record);
                stopListRepository.Update(false);
            }
            var terminalsWorkload = GetActiveTerminalsWorkload();

            // The controller built above goes into the control only when the pool is empty and a
            // new control is generated.
            var control = controlPool.GetObject(viewController, record);
            // record.DeliveryId doubles as the tab id, matching the keys used when editing and
            // closing.
            ShowDeliveryOrder(control, record, terminalsWorkload, tabCaption, record.DeliveryId.ToString());
        }

        /// <summary>
        /// Every active terminal is always a key. After a successful async call each terminal maps
        /// to the GetOrDefault result for its Id; after a failed call every value is null.
        /// </summary>
        private IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> GetActiveTerminalsWorkload()
        {
            var activeTerminals = deliveryTerminalRepository.GetActiveTerminals().ToList();

            var helper = new AsyncCallHelper<Dictionary<Guid, DeliveryTerminalWorkload>>(MainFormInstance.MainForm);
            var call = ServiceClientFactory.DeliveryTerminalWorkloadService.GetDeliveryTerminalsWorkload(activeTerminals);
            if (helper.Call(call))
            {
                return activeTerminals.ToDictionary(terminal => terminal, terminal => helper.Value.GetOrDefault(terminal.Id));
            }
            return activeTerminals.ToDictionary(terminal => terminal, terminal => (DeliveryTerminalWorkload)null);
        }

        /// <summary>
        /// Делает активной вкладку окна доставки, генерируя его при необходимости.
        /// </summary>
        /// <param name="record">Заказ доставки</param>
        /// <param name="tabCaption">Заголовок</param>
        private void ShowDeliveryOrder(DeliveryOrderEditControl control, DeliveryOrderEditRecord record, IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> activeTerminalsWorkload, string tabCaption, string tabId)
        {
            // TabClosingHandler is registered as the close callback, so it decides whether this
            // tab may close.
            TabManager.INSTANCE.AddOrSelectPage(control, tabCaption, tabId, TabClosingHandler, null, 513);

            // Redraw stays off while the view is filled and the PBX login is started, and is
            // turned back on afterwards.
            ControlRedraw.DisableRedraw(control);

            control.InitializeView(record, activeTerminalsWorkload);
            // A login is started only while isPbxInitialized is false.
            InitializePbxIfNeeded(control);

            ControlRedraw.EnableRedraw(control);
        }

        /// <summary>
        /// Returning false keeps the tab open when CheckForClose refuses. On true, the license
        /// manager is notified, non-draft controls go back to the pool and the PBX logout check
        /// runs.
        /// </summary>
        private bool TabClosingHandler(UserControl control)
        {
            var editControl = (DeliveryOrderEditControl)control;
            if (editControl.CheckForClose())
            {
                if (BraratroCard51SettingsRepository.Instance.IsEnabled)
                {
                    braratroCard5LicenseManager.OnTabClosing();
                }

                // Draft controls are not pooled.
                if (!editControl.EditDelivery.IsDraft)
                {
                    Instance.controlPool.PutObject(editControl);
                }

                // The closing tab can still be listed among open tabs here, which is why
                // LogoutFromPbxIfNeeded removes its id before counting.
                LogoutFromPbxIfNeeded(editControl);
                return true;
            }
            return false;
        }

        private void InitializePbxIfNeeded(Control newControl)
        {
            if (isPbxInitialized)
            {
                return;
            }

            // Read on the calling thread before the background task starts, and handed to the PBX
            // login.
            var syncContext = SynchronizationContext.Current;

            newControl.StartBackgroundTask(context =>
            {
                context.DisableUiCancellation();
                UI.Pbx.PbxManager.Instance.Login(newControl, syncContext);
                // The flag is set only after Login returns, so if Login throws it stays false and
                // a later tab tries again.
                isPbxInitialized = true;
            });
        }

        private void LogoutFromPbxIfNeeded(UserControl closingControl)
        {
            // With two delivery tabs open, closing one leaves one id and nothing happens. Closing
            // the last leaves an empty list, which logs out and clears the flag.
            var openedTabs = TabManager.INSTANCE.GetTabsIdByControlType<DeliveryOrderEditControl>();
            openedTabs.Remove(TabManager.INSTANCE.GetTabIdByControl(closingControl));

            if (openedTabs.IsEmpty() && isPbxInitialized)
            {
                UI.Pbx.PbxManager.Instance.Logout();
                isPbxInitialized = false;
            }
        }

        /// <summary>
        /// A bounded pool kept as a stack, so the most recently returned control is reused first.
        /// </summary>
        private sealed class DeliveryOrderEditControlPool
        {
            private readonly Stack<DeliveryOrderEditControl> controls;
            private readonly Func<DeliveryEditController, DeliveryOrderEditRecord, DeliveryOrderEditControl> controlGenerator;
            private readonly int poolMaxSize;

            public DeliveryOrderEditControlPool(Func<DeliveryEditController, DeliveryOrderEditRecord, DeliveryOrderEditControl> generator, int poolMaxSize)
            {
                controls = new Stack<DeliveryOrderEditControl>(poolMaxSize);
                controlGenerator = generator;
                this.poolMaxSize = poolMaxSize;
            }

            public DeliveryOrderEditControl GetObject(DeliveryEditController controller, DeliveryOrderEditRecord record)
            {
                // The generator is called only when the stack is empty.
                return controls.Count > 0 ? controls.Pop() : controlGenerator(controller, record);
            }

            public void PutObject(DeliveryOrderEditControl item)
            {
                // Events are unsubscribed and the parent cleared so a pooled control, or one that a
                // full pool drops, keeps no handlers or links to the closed tab.
                item.UnsubscribeFromEvents();
                item.Parent = null;
                // A full pool drops the already cleaned-up item, so the stack never holds more
                // than poolMaxSize; with a size of 0 nothing is ever kept.
                if (controls.Count >= poolMaxSize)
                    return;
                controls.Push(item);
            }
        }

        #endregion

    }
}
