/*
 * Handles the editor's events for the order history and preferred dishes trees, the order item
 * buttons and context menu, payment items, telephony buttons and customer opinion marks. Most
 * handlers read the focused record from a tree list or grid and pass it, together with
 * editDelivery, to the controller. They then reset bindings and recompute record visibility so the
 * trees show the changed order. If the history has not been loaded yet, the first history toggle
 * loads it and sets isHistoryLoaded; ValidateOrdersHistory does nothing until that flag is set.
 * The history and opinion toggles share historyOpinionState, and
 * AdjustOrdersHistoryCustomerOpinionVisibility must run after each change to apply it to the split
 * container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quarimex.Pos.Contracts.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Brarovo.Common;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Common.Phone;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI;
using Brarovo.UI.Common.Controls.BrarovoGrid;
using Brarovo.UI.Pbx;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// Контрол редактирования заказа доставки
    /// </summary>
    internal partial class DeliveryOrderEditControl : XtraUserControl, ICheckForClose, IAddRemoveEventHandlers
    {
        #region Дерево истории заказов, предпочитаемых блюд

        /// <summary>
        /// Cancels opening an editor in the read-only comment column unless the focused row is a
        /// HistoryOrderItemDish with a non-empty comment, so order rows and empty comments never
        /// open the memo popup. Other columns, and nodes without a record, keep the default
        /// behaviour.
        /// </summary>
        private void treeListOrdersHistory_ShowingEditor(object sender, CancelEventArgs e)
        {
            var item = treeListOrdersHistory.GetRecord<HistoryOrderItemBase>(treeListOrdersHistory.FocusedNode);

            if (item == null)
                return;

            if (treeListOrdersHistory.FocusedColumn == colCommentReadOnly)
            {
                var dish = item as HistoryOrderItemDish;

                e.Cancel = dish == null || dish.Comment.IsNullOrEmpty();
            }
        }

        private void treeListOrdersHistory_GetNodeDisplayValue(
            object sender,
            DevExpress.XtraTreeList.GetNodeDisplayValueEventArgs e)
        {
            var record = treeListOrdersHistory.GetRecord<HistoryOrderItemBase>(e.Node);

            // Order header rows show blank price and amount cells, so these values appear only on
            // item rows; other row types keep their values.
            if (record is HistoryOrder)
            {
                if (Equals(e.Column, colItemPriceHistory) || Equals(e.Column, colItemAmountReadOnly))
                    e.Value = "";
            }
        }

        private void treeListOrdersHistory_NodeCellStyle(object sender, DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e)
        {
            // Styles rows by record type: order headers are bold, modifiers are italic and other
            // rows stay unchanged. Each new Font is built from the current appearance font, so its
            // family and size are kept.
            var record = treeListOrdersHistory.GetRecord<HistoryOrderItemBase>(e.Node);

            if (record is HistoryOrder)
            {
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
                return;
            }
            if (record is HistoryOrderItemModifier)
            {
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Italic);
                return;
            }
        }

        private void buttonCopyOrder_Click(object sender, EventArgs e)
        {
            // Does nothing when the delivery cannot be edited.
            if (!editDelivery.CanEdit)
                return;

            // Each selected history node is copied into the current order through the controller,
            // which also gets historyOrdersModel. Record visibility in the items tree is then
            // recomputed so the copied rows appear correctly.
            treeListOrdersHistory.Selection
                                 .Select(node => treeListOrdersHistory.GetRecord<HistoryOrderItemBase>(node))
                                 .ForEach(record => controller.CopyHistoryItems(editDelivery, record, historyOrdersModel));

            TreeListItemsAdjustRecordsVisibility();
        }

        private void treeListOrdersHistory_CustomNodeCellEdit(
            object sender, 
            DevExpress.XtraTreeList.GetCustomNodeCellEditEventArgs e)
        {
            // The memo editor is swapped in only for the comment column of nodes that map to a
            // record.
            if (treeListOrdersHistory.GetRecord<HistoryOrderItemBase>(e.Node) == null)
                return;

            if (Equals(e.Column, colCommentReadOnly))
            {
                e.RepositoryItem = memoExEditComment;
            }
        }

        #endregion

        #region Обработчики кнопок дерева истории покупок

        private void buttonHistoryVisibility_Click(object sender, EventArgs e)
        {
            ShowOrHideOrdersHistory();
        }

        private void buttonCustomerOpinion_Click(object sender, EventArgs e)
        {
            ShowOrHideCustomerOpinion();
        }

        private void buttonOpenHistoryOrder_Click(object sender, EventArgs e)
        {
            // Does nothing unless the focused node is a HistoryOrder; otherwise the tab manager
            // opens that order by its Id.
            var order = treeListOrdersHistory.GetFocusedRecord<HistoryOrder>();

            if (order == null)
                return;

            deliveryOrderTabManager.EditDeliveryOrder(order.Id);
        }

        #endregion

        private void buttonIncrease_Click(object sender, EventArgs e)
        {
            IncreaseFocusedRecordAndAddCopyRecordIfNeed();
        }

        private void buttonModifers_Click(object sender, EventArgs e)
        {
            // For a combo row, the combo suggestion is rebuilt: non-deleted products are filtered
            // by DeliveryProductFilter for this delivery, and the specification is found by
            // matching SourceActionId to the record's SourceId. First throws when no specification
            // matches. ProgramIdByCombo yields the default when the specification has no program.
            // Other rows open the modifiers dialog, forced to show.
            if (itemRecordsBindingSource.Current is ComboOrderItemRecord)
            {
                var allProducts = EntityManager.INSTANCE.GetAllNotDeleted<Product>();
                var productFilter = new DeliveryProductFilter(editDelivery, null, null);
                var filteredProducts = allProducts.Where(p => productFilter.IsMatch(p)).ToList();
                var comboRecord = (ComboOrderItemRecord)itemRecordsBindingSource.Current;
                
                var comboSpecification = editDelivery.ComboSpecifications
                                                     .First(cs => cs.SourceActionId == comboRecord.SourceId);
                var programId = editDelivery.ProgramIdByCombo.GetOrDefault(comboSpecification);
                
                BaseComboSuggestion.CreateSuggestion(
                        new ComboEditModel(
                            comboSpecification,
                            programId,
                            filteredProducts,
                            comboRecord.GetGroupItems()))
                    .Select(controller, editDelivery, comboRecord);
            }
            else
            {
                SetModifersToFocusedItem(true);
            }
        }

        private void buttonNoChange_Click(object sender, EventArgs e)
        {
            // Sums are made exact for the focused payment item first. The user-set flag, which
            // sumEditPaymentItemSum_EditValueChanged raises on any sum edit, is then cleared.
            controller.ExactSums(editDelivery, FocusedPaymentItem);
            controller.ResetPaymentSumWasSetByUser(editDelivery);
        }

        private void treeListItems_MouseDown(object sender, MouseEventArgs e)
        {
            // The context menu opens only on a right-click over a node, so clicking empty space in
            // the tree shows no menu.
            if (e.Button == MouseButtons.Right && treeListItems.CalcHitInfo(e.Location).Node != null)
                popupMenuTreeList.ShowPopup(treeListItems.PointToScreen(e.Location));
        }

        /// <summary>
        /// Установить модификаторы для строки
        /// </summary>
        /// <param name="item">строка, которой необходимо добавить модификаторы</param>
        /// <param name="mustShowDialog">принудительно вызывать диалоговое окно (true) или нет (false)</param>
        private void SetModifersToItem(OrderItemParentProductRecord item, bool mustShowDialog)
        {
            // A null record, for example when no parent product row is focused, leaves everything
            // unchanged.
            if (item == null)
                return;

            // Bindings and visibility are refreshed only when the controller reports that
            // modifiers were set.
            if (controller.SetItemModifers(editDelivery, item, mustShowDialog))
            {
                itemRecordsBindingSource.ResetBindings(false);
                TreeListItemsAdjustRecordsVisibility();
            }
        }

        /// <summary>
        /// Установить модификаторы для выбранной строки
        /// </summary>
        /// <param name="mustShowDialog">принудительно вызывать диалоговое окно (true) или нет (false)</param>
        private void SetModifersToFocusedItem(bool mustShowDialog)
        {
            var item = treeListItems.GetFocusedRecord<OrderItemParentProductRecord>();

            SetModifersToItem(item, mustShowDialog);
        }

        #region Работа с историей заказов

        /// <summary>
        /// Показать историю заказов
        /// </summary>
        private void ShowOrHideOrdersHistory()
        {
            if (!isHistoryLoaded) // Редкая ситуация: если история раньше не загружалась, то загрузить
            {
                // Both models are replaced through the out parameters. historyOrdersModel may come
                // back null, in which case the comment column keeps its current visibility.
                controller.LoadHistory(editDelivery, out historyOrdersModel, out preferredDishesModel);
                // The read-only comment column is shown only when at least one history order has a
                // non-empty comment.
                if (historyOrdersModel != null)
                {
                    // отображение комментариев
                    colCommentReadOnly.Visible = historyOrdersModel.Orders.Any(order => !order.Comment.IsNullOrEmpty());
                }
                // история и предпочитаемые блюда: данные
                BindHistory();
                // история: компоненты
                treeListOrdersHistory.CollapseExpandToLevel(true, 1);
                treeListOrdersHistory.BestFitColumns(true);

                // предпочитаемые блюда: компоненты
                treeListPreferredDishes.CollapseExpandToLevel(true, 1);
                treeListPreferredDishes.BestFitColumns(true);

                // The flag is set only after binding and layout. Later toggles then skip loading,
                // and ValidateOrdersHistory begins working on these models.
                isHistoryLoaded = true; 
            }

            // The state toggles between HistoryPreferred and None; from CustomerOpinion it goes
            // straight to HistoryPreferred. Example: None→HistoryPreferred, HistoryPreferred→None,
            // CustomerOpinion→HistoryPreferred.
            historyOpinionState = historyOpinionState == HistoryOpinionState.HistoryPreferred
                                    ? HistoryOpinionState.None
                                    : HistoryOpinionState.HistoryPreferred;

            AdjustOrdersHistoryCustomerOpinionVisibility();
        }

        private void ValidateOrdersHistory()
        {
            // Before the history is loaded, neither model has been filled, so validation is
            // skipped. After loading, products in both models are checked against the current
            // delivery and both trees are repainted.
            if (isHistoryLoaded)
            {
                controller.ValidateProductList(editDelivery, historyOrdersModel);
                controller.ValidateProductList(editDelivery, preferredDishesModel);

                treeListOrdersHistory.RefreshDataSource();
                treeListPreferredDishes.RefreshDataSource();
            }
        }

        /// <summary>
        /// Применить видимость записей истории по-настройке
        /// </summary>
        private void AdjustOrdersHistoryCustomerOpinionVisibility()
        {
            // Maps the shared state to the layout. None hides the second panel. Each of the other
            // two states shows both panels with only its own group visible and unchecks the other
            // toggle button, so the two buttons never appear pressed together. Any other value
            // throws.
            switch (historyOpinionState)
            {
                case HistoryOpinionState.None:
                    {
                        splitContainerDeliveryDataItemsPaymentHistoryPreferred.PanelVisibility = SplitPanelVisibility.Panel1;
                        break;
                    }
                case HistoryOpinionState.HistoryPreferred:
                    {
                        splitContainerDeliveryDataItemsPaymentHistoryPreferred.PanelVisibility = SplitPanelVisibility.Both;
                        
                        lcCustomerOpinion.Visible = false;
                        lcHistoryPreferred.Visible = true;

                        buttonCustomerOpinion.Checked = false;
                        break;
                    }
                case HistoryOpinionState.CustomerOpinion:
                    {
                        splitContainerDeliveryDataItemsPaymentHistoryPreferred.PanelVisibility = SplitPanelVisibility.Both;

                        lcHistoryPreferred.Visible = false;
                        lcCustomerOpinion.Visible = true;

                        buttonHistoryVisibility.Checked = false;

                        // The latest survey date and its legend are shown only when the delivery
                        // has such a date.
                        lciDateLatestSurveyLegend.ContentVisible = 
                            lciDateLatestSurvey.ContentVisible = 
                                editDelivery.DateLatestSurvey.HasValue;
                        break;
                    }
                default:
                    throw new UnsupportedEnumValueException<HistoryOpinionState>(historyOpinionState);
            }
        }

        /// <summary>
        /// Показать оценку клиента
        /// </summary>
        private void ShowOrHideCustomerOpinion()
        {
            // Mirrors ShowOrHideOrdersHistory: CustomerOpinion→None, and any other
            // state→CustomerOpinion. The history is not loaded here.
            historyOpinionState = historyOpinionState == HistoryOpinionState.CustomerOpinion
                                    ? HistoryOpinionState.None
                                    : HistoryOpinionState.CustomerOpinion;
            AdjustOrdersHistoryCustomerOpinionVisibility();
        }

        #endregion Работа с историей заказов

        /// <summary>
        /// Увеличить количество выбранной строки. Если необходимо, чтобы увеличенная строка осталась в прежнем состоянии,
        /// то добавить копию строки (поэтому необходимо использовать именно данный метод для увеличения count)
        /// </summary>
        private void IncreaseFocusedRecordAndAddCopyRecordIfNeed()
        {
            var orderItemPersonRecord = treeListItems.GetFocusedRecord<OrderItemParentProductRecord>();

            // The controller returns the record to focus, which may be a newly added copy. Null
            // skips both refocusing and the refresh.
            var record = controller.IncreaseItemAmountAndAddCopyRecordIfNeed(orderItemPersonRecord, editDelivery);
            if (record == null)
                return;

            SetFocus(record);

            UpdateTreeListItems();
        }

        private void SetFocus(OrderItemParentProductRecord record)
        {
            // Finds the node whose ID equals the record's index in editDelivery.ItemRecords. The
            // amount column is then focused, so the user lands on the count that just changed.
            treeListItems.SetFocusedNode(
                treeListItems.FindNodeByID(
                    editDelivery.ItemRecords.IndexOf(record)));

            treeListItems.FocusedColumn = colItemAmount;
        }

        /// <summary>
        /// Обновление таблицы заказов
        /// </summary>
        private void UpdateTreeListItems()
        {
            // false resets only the values, not the list schema. Visibility is recomputed before
            // the tree reloads, so hidden rows stay hidden after the refresh.
            itemRecordsBindingSource.ResetBindings(false);
            TreeListItemsAdjustRecordsVisibility();
            treeListItems.RefreshDataSource();
        }

        private void buttonDecrease_Click(object sender, EventArgs e)
        {
            DecreaseFocusedRecord();
        }

        /// <summary>
        /// Уменьшить количество выбранной строки 
        /// </summary>
        private void DecreaseFocusedRecord()
        {
            var orderItemPersonRecord = treeListItems.GetFocusedRecord<OrderItemParentProductRecord>();

            // Unlike increase, no binding reset follows here; the tree is only re-expanded to
            // level 2 after the amount changes.
            controller.DecreaseItemAmount(orderItemPersonRecord);
            
            treeListItems.CollapseExpandToLevel(true, 2);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteFocusedRow();
        }

        private void DeleteFocusedRow()
        {
            // The focused row is read as an OrderItemPersonRecord, not a product record. After the
            // delete, the minimum of the persons count editor is recalculated and record
            // visibility is reapplied.
            var orderItemPersonRecord = treeListItems.GetFocusedRecord<OrderItemPersonRecord>();

            controller.DeleteItemAndManagetHash(editDelivery, orderItemPersonRecord);
            SetSpinEditPersonsCountMinValue();
            TreeListItemsAdjustRecordsVisibility();
        }

        public bool CheckForClose()
        {
            // Whether the editor may close is decided by the controller for the edited delivery.
            return controller.CheckForClose(editDelivery);
        }

        #region Обработчики BarItemLinks

        /// <summary>
        /// Context menu items call the same methods as the matching buttons, so both paths behave
        /// alike.
        /// </summary>
        private void barItemModifers_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SetModifersToFocusedItem(true);
        }

        private void barItemIncreaseAmount_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            IncreaseFocusedRecordAndAddCopyRecordIfNeed();
        }

        private void barItemDelete_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DeleteFocusedRow();
        }

        private void barItemDescreaseAmount_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DecreaseFocusedRecord();
        }

        #endregion

        private void buttonSwitchBetweenDraftAndOrder_Click(object sender, EventArgs e)
        {
            controller.SwitchBetweenDeliveryAndDrafts(editDelivery);
        }

        private void buttonDeleteDraft_Click(object sender, EventArgs e)
        {
            // Buttons and the address and courier fields are updated only when the controller
            // deleted the draft and the delivery is no longer a draft.
            if (controller.DeleteDraft(editDelivery) && !editDelivery.IsDraft) // фиксация в случае удаления черновика при создании доставки (не черновика)
            {
                UpdateButtonsEnabled();
                UpdateAddressAndCourierFieldsEnabled(false);
            }
        }

        private void buttonCancelDelivery_Click(object sender, EventArgs e)
        {
            controller.CancelDelivery(editDelivery, this);
        }

        private void buttonDeliveryProblem_Click(object sender, EventArgs e)
        {
            controller.SetDeliveryProblem(editDelivery);
        }

        private void buttonDeletePaymentItem_Click(object sender, EventArgs e)
        {
            var focusedRow = gridViewPaymentItems.GetFocusedRow<DeliveryPaymentItemRecord>();

            controller.DeletePaymentItem(editDelivery, focusedRow);
        }
        private void brarovoCompletionItemPaymentType_EditValueChanged(object sender, EventArgs e)
        {
            // PostEditor commits the in-cell editor value to the row before the controller reads
            // the focused payment item.
            gridViewPaymentItems.PostEditor();
            controller.OnPaymentItemChanged(editDelivery, FocusedPaymentItem);
        }

        /// <summary>
        /// событие изменения значения терминала
        /// привязкой события к gridLookUpEditDeliveryTerminal невозможно, пришлось делать здесь
        /// </summary>
        private void LookUpEditDeliveryTerminalEditValueChanged(object sender, EventArgs e)
        {
            // Marks the terminal as chosen by the user and writes the selection to the data source
            // first. Then the sum and discount labels and the discount button text re-read their
            // bound values, so they reflect the delivery after the new terminal is written.
            editDelivery.DeliveryTerminalWasSetByUser = true;
            lookUpEditDeliveryTerminal.DataBindings["EditValue"].WriteValue();

            labelSumWithoutDiscount.DataBindings["Text"].ReadValue();
            labelOrderSum.DataBindings["Text"].ReadValue();
            labelDiscountSum.DataBindings["Text"].ReadValue();
            labelDiscountType.DataBindings["Text"].ReadValue();
            simpleButtonDiscounts.DataBindings["Text"].ReadValue();
        }

        private void dateEditDeliveryDate_EditValueChanged(object sender, EventArgs e)
        {
            // для правильной работы EditValue, связанного с контрол дата-время (без этой строки источник данных просто перезаписывается,
            // при этом время выставляется на полночь)
            dateEditDeliveryDate.DataBindings["EditValue"].WriteValue();
            // Both the date and the time editors raise this flag, so any manual change to either
            // marks the delivery date as set by the user.
            editDelivery.IsDeliveryDateSetByUser = true;
        }

        private void timeEditDeliveryTime_EditValueChanged(object sender, EventArgs e)
        {
            editDelivery.IsDeliveryDateSetByUser = true;
        }

        private void sumEditPaymentItemSum_EditValueChanged(object sender, EventArgs e)
        {
            // Raised on any sum edit. buttonNoChange_Click clears it again.
            editDelivery.PaymentSumWasSetByUser = true;
        }

        private void brarovoCompletionItemPaymentType_EditValueChanging(object sender, ChangingEventArgs e)
        {
            // List change events are suspended while the new type is checked and applied. The
            // finally block restores them even after an early return or an exception.
            try
            {
                editDelivery.PaymentItemRecords.RaiseListChangedEvents = false;
                var paymentType = e.NewValue as PaymentType;
                // Values that are not a PaymentType pass through without being cancelled.
                if (paymentType != null)
                {
                    var paymentItemToChange = gridViewPaymentItems.GetFocusedRow<DeliveryPaymentItemRecord>();
                    // Cancels the change when the type cannot be combined with the other payment
                    // items. Payment properties are set only after that check passes, and a
                    // failure there also cancels the change.
                    e.Cancel = !controller.VerifyPaymentTypeCombinable(editDelivery, paymentItemToChange, paymentType);
                    if (e.Cancel)
                        return;

                    e.Cancel = !controller.SetCorrectPaymentProperties(editDelivery, paymentItemToChange, paymentType);
                }
            }
            finally
            {
                editDelivery.PaymentItemRecords.RaiseListChangedEvents = true;
            }
        }

        /// <summary>
        /// Обработчик отображения подсказок ToolTipController: вызывается перед размещением подсказки
        /// </summary>
        private void toolTipController_DefaultController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Tooltips are supplied only for comment cells of the items tree. A missing record, or
            // a comment that is empty or whitespace, shows none. The cell info ties the tooltip to
            // that node and column, so it is rebuilt when the mouse moves to another cell.
            if (e.SelectedControl == treeListItems)
            {
                var hitInfo = treeListItems.CalcHitInfo(e.ControlMousePosition);

                if (Equals(hitInfo.Column, colComment))
                {
                    var record = treeListItems.GetRecord<OrderItemRecordBase>(hitInfo.Node);
                    if (record == null || record.Comment.IsNullOrWhiteSpace())
                        return;
                    e.Info = new ToolTipControlInfo(
                                new DevExpress.XtraTreeList.ViewInfo.TreeListCellToolTipInfo(hitInfo.Node, hitInfo.Column, null),
                                record.Comment);
                }
            }
        }

        private void buttonDeliveryRegionsMap_Click(object sender, EventArgs e)
        {
            controller.OnOpenRegionsMap(this, EditDelivery);
        }

        private void buttonCallToCustomer_Click(object sender, EventArgs e)
        {
            // When the PBX is not ready, the click refreshes the call buttons, which disables
            // both, instead of placing a call.
            if (!PbxManager.Instance.Model.ReadyForCall)
            {
                UpdatePbxUI();
            }
            else
            {
                controller.PbxCallToCustomer(editDelivery);
            }
        }

        private void buttonCallToCourier_Click(object sender, EventArgs e)
        {
            if (!PbxManager.Instance.Model.ReadyForCall)
            {
                UpdatePbxUI();
            }
            else
            {
                controller.PbxCallToCourier(editDelivery);
            }
        }

        private void PbxManagerChanged(object sender, EventArgs eventArgs)
        {
            // The PBX change may arrive on another thread. Invoke runs UpdatePbxUI on the
            // control's thread and waits for it to finish.
            if (InvokeRequired)
            {
                Invoke(new UpdatePbxUICallback(UpdatePbxUI)); // Делегат для выполнения изменений в Control
            }
            else
                UpdatePbxUI();
        }

        private void UpdatePbxUI()
        {
            // While the PBX is not ready, both call buttons are disabled regardless of the phone
            // numbers.
            if (!PbxManager.Instance.Model.ReadyForCall)
            {
                buttonCallToCourier.Enabled = buttonCallToCustomer.Enabled = false;
                return;
            }
            // The courier button is enabled when either the courier's cell phone or the external
            // courier service phone validates. Null-conditional access passes null when the
            // courier or service data is missing. The city code comes from the delivery street
            // address.
            buttonCallToCourier.Enabled = PhoneUtils.Validate(
                                              editDelivery.Courier?.CellPhone,
                                              LocalizationHelper.CultureName,
                                              controller.TryGetCityCode(editDelivery.DeliveryStreetAddress),
                                              CafeSetup.INSTANCE.CountryPhoneCode)
                                         || PhoneUtils.Validate(
                                             editDelivery.ExternalCourierServiceData?.CourierPhone,
                                             LocalizationHelper.CultureName,
                                             controller.TryGetCityCode(editDelivery.DeliveryStreetAddress),
                                             CafeSetup.INSTANCE.CountryPhoneCode);

            // The customer button depends only on the customer's phone number, validated with the
            // same culture, city code and country code.
            buttonCallToCustomer.Enabled = PhoneUtils.Validate(
                                               editDelivery.CustomerPhone?.PhoneNumber,
                                               LocalizationHelper.CultureName,
                                               controller.TryGetCityCode(editDelivery.DeliveryStreetAddress),
                                               CafeSetup.INSTANCE.CountryPhoneCode);
        }

        private void InitComponentsOpinionUI(DeliveryOrderEditRecord delivery)
        {
            // Old controls are disposed first, because Controls.Clear only removes them from the
            // panel.
            foreach (var item in tlpMarks.Controls.Cast<Control>().ToList())
            {
                item.Dispose();
            }

            tlpMarks.Controls.Clear();
            tlpMarks.RowStyles.Clear();

            var items = delivery.OpinionMarks;
            // With no marks, the panel stays empty after clearing.
            if (items.Count == 0)
            {
                return;
            }

            var count = 0;
            // Marks are sorted by survey item type name, then by question. Each mark takes two
            // rows: row 2n holds its label spanning both columns, and row 2n+1 holds the like
            // check in column 0 and the dislike check in column 1. Example: the third mark (count
            // 2) uses rows 4 and 5.
            foreach (var surveyItem in items.OrderBy(response => response.SurveyItem.Type.NameResId).ThenBy(response => response.Question))
            {
                tlpMarks.RowStyles.Add(new RowStyle(SizeType.AutoSize));

                var lblSurveyItem = new LabelControl
                {
                    Text = surveyItem.Question,
                    Name = $"lblSurveyItem{count}",
                    AutoSize = true,
                    AutoSizeMode = LabelAutoSizeMode.Vertical,
                    Width = tlpMarks.Width,
                    MinimumSize = new Size(180, 0)
                };

                tlpMarks.SetColumnSpan(lblSurveyItem, 2);

                tlpMarks.Controls.Add(lblSurveyItem, 0, 2 * count);

                var chkLike = new CheckEdit
                {
                    Name = $"chkLike{count}",
                    Text = string.Empty,
                    Tag = surveyItem,
                    EditValue = surveyItem.Like,
                    Padding = new Padding(10),
                    Margin = new Padding(10)
                };
                chkLike.Properties.CheckStyle = CheckStyles.UserDefined;
                chkLike.Properties.PictureChecked = Resources.SmileColor;
                chkLike.Properties.PictureUnchecked = Resources.Smile;
                // Giving the like and dislike checks the same RadioGroupIndex makes them
                // exclusive, so checking one unchecks the other. Each mark pair gets its own
                // index.
                chkLike.Properties.RadioGroupIndex = count;
                chkLike.MouseDown += chkLike_MouseDown;
                
                tlpMarks.Controls.Add(chkLike, 0, 2 * count + 1);

                // The dislike value is the negation of Like. A null Like stays null, so neither
                // check is set for an unanswered mark.
                var chkDislike = new CheckEdit
                {
                    Name = $"chkDislike{count}",
                    Text = string.Empty,
                    Tag = surveyItem,
                    EditValue = surveyItem.Like == null ? null : (bool?)!(bool)surveyItem.Like,
                    Padding = new Padding(10),
                    Margin = new Padding(10)
                };
                chkDislike.Properties.CheckStyle = CheckStyles.UserDefined;
                chkDislike.Properties.PictureChecked = Resources.SadColor;
                chkDislike.Properties.PictureUnchecked = Resources.Sad;
                chkDislike.Properties.RadioGroupIndex = count;
                chkDislike.MouseDown += chkDislike_MouseDown;

                tlpMarks.Controls.Add(chkDislike, 1, 2 * count + 1);

                count++;
            }
        }

        private void chkDislike_MouseDown(object sender, MouseEventArgs e)
        {
            ProcessOpinionLikeDislike((CheckEdit)sender, e, false);
        }

        private void chkLike_MouseDown(object sender, MouseEventArgs e)
        {
            ProcessOpinionLikeDislike((CheckEdit)sender, e, true);
        }

        /// <summary>
        /// Clicking a checked box unchecks it and marks the mouse event handled, so the control
        /// does not check it again, and the response is cleared to null. Clicking an unchecked box
        /// records like or dislike, and the radio group unchecks its partner.
        /// </summary>
        private void ProcessOpinionLikeDislike(CheckEdit checkEdit, MouseEventArgs mouseEventArgs, bool like)
        {
            if (checkEdit.Checked)
            {
                checkEdit.Checked = false;
                ((DXMouseEventArgs)mouseEventArgs).Handled = true;
                UpdateSurveyItemResponseRecord(checkEdit, null);
                return;
            }

            UpdateSurveyItemResponseRecord(checkEdit, like);
        }
    }
}
