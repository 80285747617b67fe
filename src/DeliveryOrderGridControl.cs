/*
 * Displays delivery orders in a DevExpress grid bound to a BindingList that the DeliveryController
 * fills and updates in place. LoadData must be called once after construction: it starts PBX login
 * in the background, sets the default status filter and period, does a first load and starts a
 * WinForms timer. On each tick the timer either reloads orders for the chosen period through the
 * controller or only re-syncs the shown list, depending on the auto-update box, tab focus and
 * connection state. Create and edit actions suspend these reloads through a ref-counted
 * disposable. Cell colours, tooltips and row filtering are driven by each record's status, error
 * and overdue flags, and manual refresh can be throttled by a cooldown timer shared by all
 * instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Brarovo.BackApi.Core.BackgroundTask;
using Brarovo.Common;
using Brarovo.Common.Licensing;
using Brarovo.Common.src.FormatProviders;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.UI.Common;
using Brarovo.Plugin.Delivery.Configuration;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controls.BrarovoGrid;
using Brarovo.UI.Pbx;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// User control that owns the delivery order grid, its header controls and the refresh timer;
    /// every reload goes through UpdateData.
    /// </summary>
    internal class DeliveryOrderGridControl : XtraUserControl
    {
        /// <summary>
        /// Set to true only at the end of LoadData, so OnTabFocused cannot trigger a refresh before
        /// the first load.
        /// </summary>
        private bool dataLoaded;
        /// <summary>
        /// Set inside the background task after PbxManager.Login returns; Dispose logs out only
        /// when this is true.
        /// </summary>
        private bool isPbxInitialized;
        /// <summary>
        /// Reentrancy guard for UpdateData, cleared in its finally block so that an exception
        /// cannot leave updates blocked.
        /// </summary>
        private bool updating;

        /// <summary>
        /// The only list the binding source shows. The controller changes it in place, and
        /// CustomRowFilter indexes it by list-source row, so it must stay the grid's data source.
        /// </summary>
        private readonly BindingList<DeliveryOrderListRecord> records = new BindingList<DeliveryOrderListRecord>();
        /// <summary>
        /// A WinForms timer raises Tick on the UI thread, which lets the handler touch the grid
        /// directly.
        /// </summary>
        private readonly System.Windows.Forms.Timer updateTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Non-null while at least one create or edit action holds a suspension handle;
        /// updateTimer_Tick does nothing during that time.
        /// </summary>
        private RefCountDisposable explicitUpdating;
        private readonly DeliveryController controller;
        /// <summary>
        /// Cleared by OnTabLostFocus and set by OnTabFocused; while false, timer ticks do nothing.
        /// </summary>
        private bool tabFocused = true;
        /// <summary>
        /// Turned off by a connection error event or by an exception in UpdateData, and turned back
        /// on only by a ConnectionStatusChanged event without an error. While it is off, automatic
        /// reloads are skipped, but manual ones still run.
        /// </summary>
        private bool connectedAndHasNoErrors = true;
        /// <summary>
        /// Evaluated once per instance; it picks the street and house column captions in the
        /// constructor.
        /// </summary>
        private readonly bool useUaeAddressingSystem = RegionalFeatureIdExtensions.IsFeatureAllowed(RegionalFeatureId.UAE_ADDRESSING_SYSTEM);
        /// <summary>
        /// Used to restore the refresh button's default text from the designer resources once the
        /// cooldown ends.
        /// </summary>
        private readonly ComponentResourceManager resources = new ComponentResourceManager(typeof(DeliveryOrderGridControl));

        /// <summary>
        /// Manual-refresh cooldown setting. A value of zero or less turns the cooldown logic off.
        /// It is read again on each refresh click.
        /// </summary>
        private int deliveryListUpdateCooldownSec;

        /// <summary>
        /// Order matters: designer controls must exist before visibility, bindings and column
        /// formats are set. The timer is configured here but started only in LoadData.
        /// </summary>
        public DeliveryOrderGridControl(DeliveryController controller)
        {
            InitializeComponent();

            // A null IsConnected is treated as connected, so the first load is not skipped.
            connectedAndHasNoErrors = !UpdateManager.INSTANCE.IsConnected.HasValue || UpdateManager.INSTANCE.IsConnected.Value;
            AdjustControlsVisibility();
            gridDeliveries.UpdateSettings();
            bindingSource.DataSource = records;
            this.controller = controller;
            // The cast to int drops any fractional milliseconds from the configured TimeSpan.
            updateTimer.Interval = (int)DeliveryConfiguration.Instance.DeliveryUpdateInterval.TotalMilliseconds;
            updateTimer.Tick += updateTimer_Tick;
            // UpdateManager.INSTANCE is a static instance and keeps this handler reachable until
            // Dispose removes it.
            UpdateManager.INSTANCE.ConnectionStatusChanged += Server_ConnectionStatusChanged;

            // The refresh cooldown timer is static and shared between instances. It is initialised
            // only by the first control that finds it uninitialised, and every control listens to
            // its progress.
            deliveryListUpdateCooldownSec = DeliveryBrarovoProperties.Instance.DeliveryListUpdateCooldownSec;
            if (deliveryListUpdateCooldownSec > 0)
            {
                buttonRefresh.Enabled = DeliveryOrderManualRefreshTimer.CanRefresh;
                DeliveryOrderManualRefreshTimer.ProgressChanged += DeliveryOrderManualRefreshTimer_ProgressChanged;
                if (!DeliveryOrderManualRefreshTimer.Initialized)
                {
                    DeliveryOrderManualRefreshTimer.Init(deliveryListUpdateCooldownSec);
                }
            }

            // The phone column's formatter depends on the CAN_SEE_FULL_NUMBER permission; users
            // without it get the Hidden provider instead.
            colPhoneNumber.DisplayFormat.FormatType = FormatType.Custom;
            if (Permission.CAN_SEE_FULL_NUMBER.IsAllowedForCurrentUser)
            {
                colPhoneNumber.DisplayFormat.Format = PhoneToInternationalFormatProvider.Instance;
            }
            else
            {
                colPhoneNumber.DisplayFormat.Format = HiddenPhoneToInternationalFormatProvider.Instance;
            }

            // When aggregation fields are hidden, the two sum columns lose both their group and
            // footer summaries, and Excel export is hidden as well.
            if (!Config.DeliveryAggregationFieldsVisible)
            {
                viewDeliveries.GroupSummary.Where(summaryItem => summaryItem.FieldName == colDeliverySum.FieldName
                    || summaryItem.FieldName == colDeliveryDiscountSum.FieldName).ForEach(gs => gs.SummaryType = SummaryItemType.None);

                colDeliverySum.SummaryItem.SetSummary(SummaryItemType.None, null, null);
                colDeliveryDiscountSum.SummaryItem.SetSummary(SummaryItemType.None, null, null);
                excelExportControl.Visible = false;
            }
            // The UAE addressing feature swaps only the captions; the bound fields stay Street and
            // House.
            colStreet.Caption = useUaeAddressingSystem ? Resources.UaeStreet : Resources.Street;
            colHouse.Caption = useUaeAddressingSystem ? Resources.UaeAddressDetails : Resources.House;

            DeliveryPlugin.PrecompileCode();
        }

        /// <summary>
        /// Raised by the shared cooldown timer. A progress of zero or less restores the designer
        /// text; otherwise the value is formatted into CanUpdateAfterButtonText, so a progress of
        /// 15 puts 15 into the button caption.
        /// </summary>
        private void DeliveryOrderManualRefreshTimer_ProgressChanged(int progress)
        {
            buttonRefresh.Enabled = DeliveryOrderManualRefreshTimer.CanRefresh;

            if (progress <= 0) buttonRefresh.Text = resources.GetString("buttonRefresh.Text");
            else buttonRefresh.Text = string.Format(Resources.CanUpdateAfterButtonText, progress);
        }

        /// <summary>
        /// Adjusts columns by permission. Without DELIVERY_RATE, the rating columns cannot be
        /// picked in the field chooser. With DELIVERY_RATE but without edit or cancel rights, the
        /// sum columns are hidden, the rating columns are shown and export is disabled. A user with
        /// all these rights keeps the designer defaults.
        /// </summary>
        private void AdjustControlsVisibility()
        {
            var showPayments = Permission.DELIVERY_RATE.IsAllowedForCurrentUser;
            var showEditColumns = Permission.CAN_EDIT_DELIVERY.IsAllowedForCurrentUser
                || Permission.DELIVERY_CANCEL_DELIVERY_ORDER.IsAllowedForCurrentUser;

            if (!showPayments)
            {
                colAvgMark.AddToFieldChooser = colHasOpinion.AddToFieldChooser
                    = colDateLastCustomerSurvey.AddToFieldChooser = false;
            }

            // This branch can only run when the previous one did not, because it requires
            // showPayments.
            if (showPayments && !showEditColumns)
            {
                colDeliverySum.AddToFieldChooser = colDeliveryDiscountSum.AddToFieldChooser = false;
                colDeliverySum.Visible = colDeliveryDiscountSum.Visible = false;

                colAvgMark.Visible = colHasOpinion.Visible = colDateLastCustomerSurvey.Visible = true;
                excelExportControl.Enabled = false;
            }
        }

        /// <summary>
        /// Detaches from the timer, the shared cooldown timer and UpdateManager, because static
        /// events would otherwise keep this control referenced after it is closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                updateTimer.Stop();
                updateTimer.Tick -= updateTimer_Tick;
                // Unsubscribes under the same condition the constructor used, checked against the
                // field's current value.
                if (deliveryListUpdateCooldownSec > 0)
                {
                    DeliveryOrderManualRefreshTimer.ProgressChanged -= DeliveryOrderManualRefreshTimer_ProgressChanged;
                }
                if (isPbxInitialized)
                {
                    // Logout is skipped if the background login has not finished yet.
                    PbxManager.Instance.Logout();
                }
                UpdateManager.INSTANCE.ConnectionStatusChanged -= Server_ConnectionStatusChanged;
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The exception argument is not used; only the error flag drives automatic reloads.
        /// </summary>
        private void Server_ConnectionStatusChanged(bool error, Exception exception)
        {
            connectedAndHasNoErrors = !error;
        }

        /// <summary>
        /// With auto-update on, the tab focused and the connection healthy, each tick reloads from
        /// the server. With the tab focused but auto-update off or the connection in error, it only
        /// re-syncs records from the controller's current data. While a suspension is active or the
        /// tab is not focused, it does nothing.
        /// </summary>
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (IsUpdatingExplicitly)
            {
                return;
            }
            if (checkEditAutoUpdate.Checked && tabFocused && connectedAndHasNoErrors)
            {
                UpdateData(true);
            }
            else if (tabFocused)
            {
                viewDeliveries.BeginDataUpdate();
                controller.UpdateDataList(records);
                viewDeliveries.EndDataUpdate();
            }
        }

        /// <summary>
        /// The synchronization context is captured on the UI thread before the background task
        /// starts, so PBX login can post back to it. The method always returns true.
        /// </summary>
        public bool LoadData()
        {
            var syncContext = SynchronizationContext.Current;

            this.StartBackgroundTask(context =>
            {
                // Assumed to keep the user from cancelling the login task from the UI; the flag is
                // set only after Login returns.
                context.DisableUiCancellation();
                PbxManager.Instance.Login(this, syncContext);
                isPbxInitialized = true;
            });

            gridDeliveries.ShowDeleteMenuItem = Brarovo.Data.Permission.CAN_ACCESS_ADMINISTRATION.IsAllowedForCurrentUser;
            gridDeliveries.MenuItemsFactory = new DeliveryOrdersMenuItemsFactory();
            dropDownDeliveryStatusSelector.Data = DeliveryOrderDisplayStatus.Values;
            // By default every status except Closed is selected, so closed orders are hidden until
            // the user selects them; rows with errors stay visible regardless.
            dropDownDeliveryStatusSelector.SelectedData = DeliveryOrderDisplayStatus.Values
                .Except(new[] { DeliveryOrderDisplayStatus.Closed }).ToList();
            periodControlDelivery.SetPeriod(DatePeriod.CurrentDay);

            // The first load counts as automatic, so it is skipped when the connection is already
            // flagged as erroneous; the timer still starts.
            UpdateData(true);
            updateTimer.Start();
            dataLoaded = true;

            return true;
        }

        /// <summary>
        /// Reloads orders for the period control's range. The call returns at once if another
        /// update is running or if an automatic update meets a connection in error. Manual updates
        /// (isAutoupdate false) skip the connection check.
        /// </summary>
        public void UpdateData(bool isAutoupdate)
        {
            if (updating || (isAutoupdate && !connectedAndHasNoErrors)) return;
            try
            {
                // Grid layout saving is switched off while records change and switched back on in
                // finally.
                gridDeliveries.SaveLayout = false;
                updating = true;

                //подтягивание новых записей доставок из БД
                if (controller.Update(periodControlDelivery.DateFrom, periodControlDelivery.DateTo))
                {
                    // Begin/EndDataUpdate wrap the in-place list change so the grid refreshes once
                    // instead of once per record. This happens only when the controller reports
                    // new data.
                    viewDeliveries.BeginDataUpdate();
                    //обновление выводимого в гриде списка доставок
                    controller.UpdateDataList(records);
                    viewDeliveries.EndDataUpdate();

                    UpdateActionsEnabled();
                    buttonRefresh.NoChanged();
                }
            }
            catch
            {
                // Any failure marks the connection as erroneous, which blocks timer reloads until
                // UpdateManager reports a healthy status, and then the exception is rethrown to
                // the caller.
                connectedAndHasNoErrors = false;
                throw;
            }
            finally
            {
                updating = false;
                gridDeliveries.SaveLayout = true;
            }
        }

        public void OnTabLostFocus()
        {
            tabFocused = false;
        }

        /// <summary>
        /// Regaining focus triggers an immediate manual refresh only when the cooldown feature is
        /// on, the first load has happened, the tab is not closing and auto-update is checked.
        /// </summary>
        public void OnTabFocused(bool closing)
        {
            tabFocused = true;
            if (deliveryListUpdateCooldownSec <= 0) return;

            if (dataLoaded && !closing && checkEditAutoUpdate.Checked)
            {
                UpdateDataManually();
            }
        }

        /// <summary>
        /// IndexOf gives a list-source index, and GetRowHandle turns it into a view row handle. A
        /// record hidden by the filter yields an invalid handle, so focus is left unchanged. An
        /// unknown id gives -1 and nothing happens.
        /// </summary>
        public void TryFocus(Guid deliveryId)
        {
            var index = records.IndexOf(r => r.Id == deliveryId);
            if (index != -1)
            {
                var rowHandle = viewDeliveries.GetRowHandle(index);
                if (viewDeliveries.IsValidRowHandle(rowHandle))
                {
                    viewDeliveries.FocusedRowHandle = rowHandle;
                }
            }
        }

        /// <summary>
        /// Recomputed on every access from the dropdown, and CustomRowFilter reads it once per row.
        /// </summary>
        private IEnumerable<DeliveryOrderDisplayStatus> VisibleStatuses { get { return dropDownDeliveryStatusSelector.SelectedData.Cast<DeliveryOrderDisplayStatus>(); } }

        private bool FocusedRowIsNotNull
        {
            get
            {
                // RowCount is checked first so that GetFocusedRow is not used on an empty view.
                return viewDeliveries.RowCount > 0
                    && viewDeliveries.GetFocusedRow() != null;
            }
        }

        /// <summary>
        /// The view button needs a focused row. The create button and the grid's Add menu item both
        /// follow the CAN_EDIT_DELIVERY permission.
        /// </summary>
        private void UpdateActionsEnabled()
        {
            var canEdit = Permission.CAN_EDIT_DELIVERY.IsAllowedForCurrentUser;
            buttonView.Enabled = FocusedRowIsNotNull;
            buttonCreate.Enabled = gridDeliveries.ShowAddMenuItem = canEdit;
        }

        private void EditFocusedRow()
        {
            // The suspension makes timer ticks skip while the controller handles the edit, and it
            // is released even if the controller throws.
            using (SuspendAutoUpdateTimer())
            {
                var deliveryRecord = viewDeliveries.GetFocusedRow<DeliveryOrderListRecord>();
                controller.EditDeliveryOrder(deliveryRecord);
            }
        }

        private void ForceCloseSelectedDeliveries()
        {
            // The view allows multi-select, so all selected records are passed. The list is
            // reloaded only when the controller reports that it closed something.
            var deliveryRecords = viewDeliveries.GetSelectedRecords<DeliveryOrderListRecord>().ToList();
            if (controller.ForceCloseDeliveries(deliveryRecords))
            {
                UpdateDataManually();
            }
        }

        private void buttonCreate_Click(object sender, EventArgs e)
        {
            AddNewDelivery();
        }

        private void AddNewDelivery()
        {
            using (SuspendAutoUpdateTimer())
            {
                controller.AddDeliveryOrder();
            }
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            EditFocusedRow();
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            //это надо, чтобы корректно работал фоновый процесс подтягивания кд и если в процессе работы Доставки администратор кд уменьшил, увеличил период обновления или запретил обновление
            deliveryListUpdateCooldownSec = DeliveryBrarovoProperties.Instance.DeliveryListUpdateCooldownSec;

            // With a setting of zero or less, no cooldown is started and the refresh runs
            // directly.
            if (deliveryListUpdateCooldownSec > 0)
            {
                DeliveryOrderManualRefreshTimer.StartIfNeeded();
            }
            UpdateDataManually();
        }

        /// <summary>
        /// Stopping and restarting the timer resets its interval, so the next tick comes a full
        /// interval after the manual refresh. An exception from UpdateData propagates before Start
        /// is reached.
        /// </summary>
        private void UpdateDataManually()
        {
            updateTimer.Stop();
            UpdateData(false);
            updateTimer.Start();
        }

        /// <summary>
        /// A status selection change only re-runs the local row filter; nothing is reloaded from
        /// the server.
        /// </summary>
        private void dropDownDeliveryStatusSelector_OnSelectionChanged()
        {
            viewDeliveries.RefreshData();
        }

        private void gridDeliveries_ContextAction(object sender, ContextMenuActionArgs actionArgs)
        {
            // Actions other than Add, Edit and ForceClose are ignored.
            switch (actionArgs.Action)
            {
                case ActionType.Add:
                    AddNewDelivery();
                    break;
                case ActionType.Edit:
                    EditFocusedRow();
                    break;
                case ActionType.ForceClose:
                    ForceCloseSelectedDeliveries();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// e.ListSourceRow indexes records directly. Rows with errors always pass this filter.
        /// Other rows are hidden and marked handled when their status is not selected. Rows that
        /// pass are not marked handled, so the grid's own auto-filter row and search still apply to
        /// them.
        /// </summary>
        private void viewDeliveries_CustomRowFilter(object sender, RowFilterEventArgs e)
        {
            var record = records[e.ListSourceRow];
            if (!record.HasError && !VisibleStatuses.Contains(record.DeliveryStatus))
            {
                e.Visible = false;
                e.Handled = true;
            }
        }

        private void gridDeliveries_RowDoubleClicked(object sender, int rowIndex)
        {
            EditFocusedRow();
        }

        /// <summary>
        /// Row count, binding current item and focused row changes all recompute button
        /// availability.
        /// </summary>
        private void viewDeliveries_RowCountChanged(object sender, EventArgs e)
        {
            UpdateActionsEnabled();
        }

        private void bindingSource_CurrentChanged(object sender, EventArgs e)
        {
            UpdateActionsEnabled();
        }

        private void viewDeliveries_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateActionsEnabled();
        }

        /// <summary>
        /// Styling is applied in order of precedence. An error row is bold red in every cell. A
        /// closed row is grey. For both, the number and status cells may then be restyled from the
        /// user settings. Other rows only style the number and status cells, using either user
        /// settings or the built-in colours. A null row from GetRow is left unchanged.
        /// </summary>
        private void viewDeliveries_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            var deliveryRecord = viewDeliveries.GetRow<DeliveryOrderListRecord>(e.RowHandle);
            var deliverySettings = CafeSetup.INSTANCE.DeliverySettings;
            if (deliveryRecord == null)
            {
                return;
            }

            if (deliveryRecord.HasError)
            {
                e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Bold);
                e.Appearance.ForeColor = Color.Red;

                if ((Equals(e.Column, colDeliveryNumber) || Equals(e.Column, colDeliveryStatus))
                    && deliverySettings.AppearanceSettings.EnableSettings)
                {
                    // User settings replace the red foreground on these two cells, with red kept
                    // only when the order is overdue; the bold font stays.
                    UserDrawNumberAndStatusColumn(deliveryRecord.DeliveryStatus, e, deliverySettings, deliveryRecord.IsOverdue);
                }

                return;
            }

            if (deliveryRecord.DeliveryStatus.IsClosed)
            {
                e.Appearance.ForeColor = Color.Gray;

                if ((Equals(e.Column, colDeliveryNumber) || Equals(e.Column, colDeliveryStatus))
                    && deliverySettings.AppearanceSettings.EnableSettings)
                {
                    UserDrawNumberAndStatusColumn(deliveryRecord.DeliveryStatus, e, deliverySettings, deliveryRecord.IsOverdue);
                }

                return;
            }

            if (Equals(e.Column, colDeliveryNumber))
            {
                if (deliverySettings.AppearanceSettings.EnableSettings)
                {
                    UserDrawNumberAndStatusColumn(deliveryRecord.DeliveryStatus, e, deliverySettings, deliveryRecord.IsOverdue);
                }
                else
                {
                    CustomDrawNumberColumn(deliveryRecord.DeliveryStatus, e);
                }
            }

            if (Equals(e.Column, colDeliveryStatus))
            {
                if (deliverySettings.AppearanceSettings.EnableSettings)
                {
                    UserDrawNumberAndStatusColumn(deliveryRecord.DeliveryStatus, e, deliverySettings, deliveryRecord.IsOverdue);
                }
                else
                {
                    CustomDrawStatusColumn(deliveryRecord.DeliveryStatus, deliveryRecord.IsOverdue, e);
                }
            }
        }

        /// <summary>
        /// Maps each display status to the appearance status with the same name. Only one branch
        /// can match a given status, and a status with no branch leaves the cell unchanged.
        /// </summary>
        private static void UserDrawNumberAndStatusColumn(
            DeliveryOrderDisplayStatus status, RowCellCustomDrawEventArgs e, DeliverySettings deliverySettings, bool isOverdue)
        {
            var appearanceSettings = deliverySettings.AppearanceSettings;
            if (status == DeliveryOrderDisplayStatus.Unprocessed)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Unprocessed, e, isOverdue);
            }
            else if (status == DeliveryOrderDisplayStatus.Unconfirmed)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Unconfirmed, e, isOverdue);
            }
            else if (status == DeliveryOrderDisplayStatus.WaitCooking)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.WaitCooking, e, isOverdue);
            }
            else if (status == DeliveryOrderDisplayStatus.CookingStarted)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.CookingStarted, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.CookingCompleted)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.CookingCompleted, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.ReadyForCooking)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.ReadyForCooking, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.Waiting)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Waiting, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.OnWay)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.OnWay, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.Delivered)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Delivered, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.Cancelled)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Cancelled, e, isOverdue);
            }
            if (status == DeliveryOrderDisplayStatus.Closed)
            {
                SetUserSettingsInColumn(appearanceSettings, DeliveryAppearanceStatus.Closed, e, isOverdue);
            }
        }

        /// <summary>
        /// A status missing from the settings dictionary passes null to ToWindowsColor for both
        /// colours. Overdue orders always get a red foreground, but their background still comes
        /// from the setting.
        /// </summary>
        private static void SetUserSettingsInColumn(
            DeliveryAppearanceSettings appearanceSettings, DeliveryAppearanceStatus status, RowCellCustomDrawEventArgs e, bool isOverdue)
        {
            var setting = appearanceSettings.AppearanceSettings.ContainsKey(status) ? appearanceSettings.AppearanceSettings[status] : null;

            e.Appearance.ForeColor = isOverdue ? Color.Red : (setting != null ? setting.FontColorStatus : null).ToWindowsColor();
            e.Appearance.BackColor = (setting != null ? setting.BackColorStatus : null).ToWindowsColor();
        }

        /// <summary>
        /// Built-in number colours: Delivered is red, Waiting is white on red, the
        /// waiting/confirmation group is blue and the cooking/on-the-way group is black. Statuses
        /// not listed, such as Unprocessed or Cancelled, keep the default appearance.
        /// </summary>
        private static void CustomDrawNumberColumn(DeliveryOrderDisplayStatus status, RowCellCustomDrawEventArgs e)
        {
            if (status == DeliveryOrderDisplayStatus.Delivered)
            {
                e.Appearance.ForeColor = Color.Red;
            }
            else if (status == DeliveryOrderDisplayStatus.Unconfirmed || status == DeliveryOrderDisplayStatus.WaitCooking || status == DeliveryOrderDisplayStatus.ReadyForCooking)
            {
                e.Appearance.ForeColor = Color.Blue;
            }
            else if (status == DeliveryOrderDisplayStatus.CookingStarted || status == DeliveryOrderDisplayStatus.CookingCompleted || status == DeliveryOrderDisplayStatus.OnWay)
            {
                e.Appearance.ForeColor = Color.Black;
            }
            else if (status == DeliveryOrderDisplayStatus.Waiting)
            {
                e.Appearance.BackColor = Color.Red;
                e.Appearance.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Overdue OnWay or Delivered orders are red. Without the overdue flag they fall through to
        /// the black branch; for example, an OnWay order that is not overdue is drawn black. The
        /// single &amp; gives the same result as &amp;&amp; for these two bools.
        /// </summary>
        private static void CustomDrawStatusColumn(DeliveryOrderDisplayStatus status, Boolean isOverdue, RowCellCustomDrawEventArgs e)
        {
            if ((status == DeliveryOrderDisplayStatus.OnWay || status == DeliveryOrderDisplayStatus.Delivered) & isOverdue)
            {
                e.Appearance.ForeColor = Color.Red;
            }
            else if (status == DeliveryOrderDisplayStatus.Unconfirmed || status == DeliveryOrderDisplayStatus.ReadyForCooking || status == DeliveryOrderDisplayStatus.WaitCooking)
            {
                e.Appearance.ForeColor = Color.Blue;
            }
            else if (status == DeliveryOrderDisplayStatus.CookingStarted || status == DeliveryOrderDisplayStatus.Waiting || status == DeliveryOrderDisplayStatus.OnWay || status == DeliveryOrderDisplayStatus.Delivered || status == DeliveryOrderDisplayStatus.CookingCompleted)
            {
                e.Appearance.ForeColor = Color.Black;
            }
        }
        /// <summary>
        /// Tooltips are shown only over data rows of this grid whose record has an error. The row
        /// handle is the tooltip object id, so the tooltip is kept while the pointer stays on the
        /// same row.
        /// </summary>
        private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != gridDeliveries)
            {
                return;
            }
            GridHitInfo info = viewDeliveries.CalcHitInfo(e.ControlMousePosition);
            if (info.InRow)
            {
                var row = viewDeliveries.GetRow<DeliveryOrderListRecord>(info.RowHandle);
                if (row != null && row.HasError)
                {
                    e.Info = new ToolTipControlInfo(info.RowHandle, row.Error);
                }
            }

        }

        /// <summary>
        /// Applies only to the minutes column, when it has a value and the row's status cell holds
        /// a DeliveryOrderDisplayStatus. If the limit were 600, a value of -700 would show blank
        /// and -30 would show formatted, because the check uses the absolute value.
        /// </summary>
        private void viewDeliveries_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column != colMinutesTillDelivery ||
                e.Value == null ||
                !(viewDeliveries.GetListSourceRowCellValue(e.ListSourceRowIndex, colDeliveryStatus) is DeliveryOrderDisplayStatus))
            {
                return;
            }

            // This cast requires the boxed value to be an int.
            var minutes = (int)e.Value;
            e.DisplayText = Math.Abs(minutes) < DeliveryConfiguration.Instance.MaxDisplayableTimeLeftTillDelivery
                ? e.Column.DisplayFormat.GetDisplayText(minutes)
                : String.Empty;
        }

        private Boolean IsUpdatingExplicitly
        {
            get
            {
                return explicitUpdating != null;
            }
        }

        /// <summary>
        /// The first caller creates a RefCountDisposable whose inner action clears the field.
        /// Nested callers receive dependent handles from GetDisposable. The field returns to null
        /// only after the primary handle and every dependent handle are disposed; for example, an
        /// edit started during a create keeps ticks skipped until both end.
        /// </summary>
        private IDisposable SuspendAutoUpdateTimer()
        {
            if (explicitUpdating != null)
            {
                return explicitUpdating.GetDisposable();
            }
            explicitUpdating = new RefCountDisposable(Disposable.Create(() =>
            {
                explicitUpdating = null;
            }));
            return explicitUpdating;
        }

        /// <summary>
        /// Runs before each export and notifies the delivery order events service synchronously
        /// through CallSync.
        /// </summary>
        private void excelExportControl_BeforeExport()
        {
            DeliveryServiceClientFactory.DeliveryOrderEventsService.FireDeliveryOrdersExcelExported().CallSync();
        }

        /// <summary>
        /// Designer layout. The local resources variable hides the field of the same name. Columns
        /// bind to record properties through FieldName. GroupCount 2 groups by the first two
        /// SortInfo columns, delivery point and then status. MultiSelect on the view is what lets
        /// ForceClose act on several rows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderGridControl));
            Brarovo.UI.Common.Controls.BrarovoGrid.DefaultMenuItemsFactory defaultMenuItemsFactory1 = new Brarovo.UI.Common.Controls.BrarovoGrid.DefaultMenuItemsFactory();
            this.periodControlDelivery = new Brarovo.UI.Common.PeriodControl(true);
            this.panelControlHeader = new DevExpress.XtraEditors.PanelControl();
            this.brarovoPbxControl = new Brarovo.UI.Common.BrarovoPbxControl();
            this.checkEditAutoUpdate = new DevExpress.XtraEditors.CheckEdit();
            this.dropDownDeliveryStatusSelector = new Brarovo.Framework.UI.Common.DropDownListSelector();
            this.excelExportControl = new Brarovo.UI.Common.ExcelExportControl();
            this.gridDeliveries = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGrid();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.viewDeliveries = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDeliveryNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryOrderTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMinutesTillDelivery = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryStatus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOrderServiceType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliverySum = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn();
            this.colDeliveryDiscountSum = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn();
            this.colDeliveryPoint = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPhoneNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCardNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.itemMemoAddress = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.colDeliveryOperator = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMarketingSource = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCourier = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRegion = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerSurName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCity = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStreet = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHouse = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFlat = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAddressAdditionalInfo = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEmail = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryCancelCause = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryCancelComment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryConception = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSourceKey = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProblem = new DevExpress.XtraGrid.Columns.GridColumn();
            this.itemMemoError = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.colProductListStringView = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDeliveryStatusDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colHasOpinion = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn();
            this.colAvgMark = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn();
            this.colDateLastCustomerSurvey = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn();
            this.colReceivesOrderStatusNotifications = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRecievesLoyaltyNotifications = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerRecievesPromotionalNotifications = new DevExpress.XtraGrid.Columns.GridColumn();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.buttonView = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.searchControl = new Brarovo.UI.Common.BrarovoGridSearchControl();
            this.buttonRefresh = new Brarovo.Framework.UI.Common.ActiveButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlHeader)).BeginInit();
            this.panelControlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDeliveries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDeliveries)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemMemoAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemMemoError)).BeginInit();
            this.SuspendLayout();
            // 
            // periodControlDelivery
            // 
            this.periodControlDelivery.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("periodControlDelivery.Appearance.BackColor")));
            this.periodControlDelivery.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.periodControlDelivery, "periodControlDelivery");
            this.periodControlDelivery.CurrentPeriodOnly = false;
            this.periodControlDelivery.CustomPeriodsVisible = true;
            this.periodControlDelivery.DateFrom = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.periodControlDelivery.DateFromEnabled = true;
            this.periodControlDelivery.DateFromMaxValue = new System.DateTime(9999, 12, 31, 23, 59, 0, 0);
            this.periodControlDelivery.DateFromMinValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.periodControlDelivery.DateTo = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.periodControlDelivery.DateToEnabled = true;
            this.periodControlDelivery.DateToMaxValue = new System.DateTime(9999, 12, 31, 23, 59, 0, 0);
            this.periodControlDelivery.DateToMinValue = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            this.periodControlDelivery.Name = "periodControlDelivery";
            this.periodControlDelivery.PeriodLabelVisible = true;
            this.periodControlDelivery.ShowCurrentPeriod = false;
            this.periodControlDelivery.ShowTime = true;
            this.periodControlDelivery.VerticalLayout = false;
            // 
            // panelControlHeader
            // 
            this.panelControlHeader.Controls.Add(this.brarovoPbxControl);
            this.panelControlHeader.Controls.Add(this.checkEditAutoUpdate);
            this.panelControlHeader.Controls.Add(this.dropDownDeliveryStatusSelector);
            this.panelControlHeader.Controls.Add(this.excelExportControl);
            this.panelControlHeader.Controls.Add(this.periodControlDelivery);
            this.panelControlHeader.Controls.Add(this.buttonView);
            this.panelControlHeader.Controls.Add(this.buttonCreate);
            this.panelControlHeader.Controls.Add(this.searchControl);
            this.panelControlHeader.Controls.Add(this.buttonRefresh);
            resources.ApplyResources(this.panelControlHeader, "panelControlHeader");
            this.panelControlHeader.Name = "panelControlHeader";
            // 
            // brarovoPbxControl
            // 
            this.brarovoPbxControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("brarovoPbxControl.Appearance.BackColor")));
            this.brarovoPbxControl.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.brarovoPbxControl, "brarovoPbxControl");
            this.brarovoPbxControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.brarovoPbxControl.LookAndFeel.UseDefaultLookAndFeel = false;
            this.brarovoPbxControl.Name = "brarovoPbxControl";
            // 
            // checkEditAutoUpdate
            // 
            resources.ApplyResources(this.checkEditAutoUpdate, "checkEditAutoUpdate");
            this.checkEditAutoUpdate.Name = "checkEditAutoUpdate";
            this.checkEditAutoUpdate.Properties.Caption = resources.GetString("checkEditAutoUpdate.Properties.Caption");
            // 
            // dropDownDeliveryStatusSelector
            // 
            resources.ApplyResources(this.dropDownDeliveryStatusSelector, "dropDownDeliveryStatusSelector");
            this.dropDownDeliveryStatusSelector.IsNeedSelectAll = true;
            this.dropDownDeliveryStatusSelector.Name = "dropDownDeliveryStatusSelector";
            this.dropDownDeliveryStatusSelector.NeedCheckAll = false;
            this.dropDownDeliveryStatusSelector.OnSelectionChanged += new Brarovo.Framework.UI.Common.SelectionChanged(this.dropDownDeliveryStatusSelector_OnSelectionChanged);
            // 
            // excelExportControl
            // 
            resources.ApplyResources(this.excelExportControl, "excelExportControl");
            this.excelExportControl.DataSource = this.gridDeliveries;
            this.excelExportControl.Name = "excelExportControl";
            this.excelExportControl.BeforeExport += new System.Action(this.excelExportControl_BeforeExport);
            // 
            // gridDeliveries
            // 
            this.gridDeliveries.ColumnsRemovingAvailable = true;
            this.gridDeliveries.Cursor = System.Windows.Forms.Cursors.Default;
            this.gridDeliveries.DataSource = this.bindingSource;
            resources.ApplyResources(this.gridDeliveries, "gridDeliveries");
            this.gridDeliveries.MainView = this.viewDeliveries;
            this.gridDeliveries.MenuItemsFactory = defaultMenuItemsFactory1;
            this.gridDeliveries.Name = "gridDeliveries";
            this.gridDeliveries.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.itemMemoAddress,
            this.itemMemoError});
            this.gridDeliveries.RestoreLayout = true;
            this.gridDeliveries.ShowAddMenuItem = true;
            this.gridDeliveries.ShowClipboardMenu = false;
            this.gridDeliveries.ShowContextMenu = true;
            this.gridDeliveries.ShowDeleteMenuItem = false;
            this.gridDeliveries.ShowEditMenuItem = true;
            this.gridDeliveries.ToolTipController = this.toolTipController;
            this.gridDeliveries.UseFieldChooser = true;
            this.gridDeliveries.UseMultyColumnSortHelper = false;
            this.gridDeliveries.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewDeliveries});
            this.gridDeliveries.RowDoubleClicked += new Brarovo.UI.Common.Controls.BrarovoGrid.RowDoubleClicked(this.gridDeliveries_RowDoubleClicked);
            this.gridDeliveries.ContextAction += new Brarovo.UI.Common.Controls.BrarovoGrid.ContextActionDelegate(this.gridDeliveries_ContextAction);
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(DeliveryOrderListRecord);
            this.bindingSource.CurrentChanged += new System.EventHandler(this.bindingSource_CurrentChanged);
            // 
            // viewDeliveries
            // 
            this.viewDeliveries.Appearance.FocusedCell.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.FocusedCell.BackColor")));
            this.viewDeliveries.Appearance.FocusedCell.ForeColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.FocusedCell.ForeColor")));
            this.viewDeliveries.Appearance.FocusedCell.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.FocusedCell.Options.UseForeColor = true;
            this.viewDeliveries.Appearance.FocusedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.FocusedRow.BackColor")));
            this.viewDeliveries.Appearance.FocusedRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.FocusedRow.ForeColor")));
            this.viewDeliveries.Appearance.FocusedRow.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.FocusedRow.Options.UseForeColor = true;
            this.viewDeliveries.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.HideSelectionRow.BackColor")));
            this.viewDeliveries.Appearance.HideSelectionRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.HideSelectionRow.ForeColor")));
            this.viewDeliveries.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.viewDeliveries.Appearance.HorzLine.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.HorzLine.BackColor")));
            this.viewDeliveries.Appearance.HorzLine.ForeColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.HorzLine.ForeColor")));
            this.viewDeliveries.Appearance.HorzLine.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.HorzLine.Options.UseForeColor = true;
            this.viewDeliveries.Appearance.OddRow.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.OddRow.BackColor")));
            this.viewDeliveries.Appearance.OddRow.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.SelectedRow.BackColor")));
            this.viewDeliveries.Appearance.SelectedRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("viewDeliveries.Appearance.SelectedRow.ForeColor")));
            this.viewDeliveries.Appearance.SelectedRow.Options.UseBackColor = true;
            this.viewDeliveries.Appearance.SelectedRow.Options.UseForeColor = true;
            this.viewDeliveries.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDeliveryNumber,
            this.colDeliveryOrderTime,
            this.colMinutesTillDelivery,
            this.colDeliveryStatus,
            this.colOrderType,
            this.colOrderServiceType,
            this.colDeliverySum,
            this.colDeliveryDiscountSum,
            this.colDeliveryPoint,
            this.colCustomerName,
            this.colPhoneNumber,
            this.colCardNumber,
            this.colAddress,
            this.colDeliveryOperator,
            this.colMarketingSource,
            this.colCourier,
            this.colRegion,
            this.colComment,
            this.colCustomerSurName,
            this.colCity,
            this.colStreet,
            this.colHouse,
            this.colFlat,
            this.colAddressAdditionalInfo,
            this.colEmail,
            this.colDeliveryCancelCause,
            this.colDeliveryCancelComment,
            this.colDeliveryConception,
            this.colSourceKey,
            this.colProblem,
            this.colProductListStringView,
            this.colDeliveryStatusDescription,
            this.colHasOpinion,
            this.colAvgMark,
            this.colDateLastCustomerSurvey,
            this.colReceivesOrderStatusNotifications,
            this.colRecievesLoyaltyNotifications,
            this.colCustomerRecievesPromotionalNotifications});
            this.viewDeliveries.GridControl = this.gridDeliveries;
            this.viewDeliveries.GroupCount = 2;
            this.viewDeliveries.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("viewDeliveries.GroupSummary"))), resources.GetString("viewDeliveries.GroupSummary1"), this.colDeliveryDiscountSum, resources.GetString("viewDeliveries.GroupSummary2")),
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("viewDeliveries.GroupSummary3"))), resources.GetString("viewDeliveries.GroupSummary4"), this.colDeliverySum, resources.GetString("viewDeliveries.GroupSummary5")),
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("viewDeliveries.GroupSummary6"))), resources.GetString("viewDeliveries.GroupSummary7"), ((DevExpress.XtraGrid.Columns.GridColumn)(resources.GetObject("viewDeliveries.GroupSummary8"))), resources.GetString("viewDeliveries.GroupSummary9"))});
            this.viewDeliveries.Name = "viewDeliveries";
            this.viewDeliveries.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            this.viewDeliveries.OptionsMenu.EnableColumnMenu = false;
            this.viewDeliveries.OptionsMenu.EnableFooterMenu = false;
            this.viewDeliveries.OptionsMenu.EnableGroupPanelMenu = false;
            this.viewDeliveries.OptionsSelection.MultiSelect = true;
            this.viewDeliveries.OptionsView.EnableAppearanceOddRow = true;
            this.viewDeliveries.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
            this.viewDeliveries.OptionsView.ShowAutoFilterRow = true;
            this.viewDeliveries.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.viewDeliveries.OptionsView.ShowFooter = true;
            this.viewDeliveries.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colDeliveryPoint, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colDeliveryStatus, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colDeliveryOrderTime, DevExpress.Data.ColumnSortOrder.Descending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colDeliveryStatusDescription, DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colMinutesTillDelivery, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.viewDeliveries.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.viewDeliveries_CustomDrawCell);
            this.viewDeliveries.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.viewDeliveries_FocusedRowChanged);
            this.viewDeliveries.CustomRowFilter += new DevExpress.XtraGrid.Views.Base.RowFilterEventHandler(this.viewDeliveries_CustomRowFilter);
            this.viewDeliveries.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.viewDeliveries_CustomColumnDisplayText);
            this.viewDeliveries.RowCountChanged += new System.EventHandler(this.viewDeliveries_RowCountChanged);
            // 
            // colDeliveryNumber
            // 
            resources.ApplyResources(this.colDeliveryNumber, "colDeliveryNumber");
            this.colDeliveryNumber.FieldName = "DeliveryNumberWrapper";
            this.colDeliveryNumber.Name = "colDeliveryNumber";
            this.colDeliveryNumber.OptionsColumn.AllowEdit = false;
            this.colDeliveryNumber.OptionsColumn.ReadOnly = true;
            this.colDeliveryNumber.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("colDeliveryNumber.Summary"))), resources.GetString("colDeliveryNumber.Summary1"), resources.GetString("colDeliveryNumber.Summary2"))});
            // 
            // colDeliveryOrderTime
            // 
            resources.ApplyResources(this.colDeliveryOrderTime, "colDeliveryOrderTime");
            this.colDeliveryOrderTime.DisplayFormat.FormatString = "g";
            this.colDeliveryOrderTime.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDeliveryOrderTime.FieldName = "DeliveryDateTime";
            this.colDeliveryOrderTime.Name = "colDeliveryOrderTime";
            this.colDeliveryOrderTime.OptionsColumn.AllowEdit = false;
            this.colDeliveryOrderTime.OptionsColumn.ReadOnly = true;
            // 
            // colMinutesTillDelivery
            // 
            resources.ApplyResources(this.colMinutesTillDelivery, "colMinutesTillDelivery");
            this.colMinutesTillDelivery.FieldName = "MinutesTillDelivery";
            this.colMinutesTillDelivery.Name = "colMinutesTillDelivery";
            // 
            // colDeliveryStatus
            // 
            resources.ApplyResources(this.colDeliveryStatus, "colDeliveryStatus");
            this.colDeliveryStatus.FieldName = "DeliveryStatus";
            this.colDeliveryStatus.Name = "colDeliveryStatus";
            this.colDeliveryStatus.OptionsColumn.AllowEdit = false;
            this.colDeliveryStatus.OptionsColumn.ReadOnly = true;
            // 
            // colOrderType
            // 
            resources.ApplyResources(this.colOrderType, "colOrderType");
            this.colOrderType.FieldName = "OrderTypeDescription";
            this.colOrderType.Name = "colOrderType";
            this.colOrderType.OptionsColumn.AllowEdit = false;
            this.colOrderType.OptionsColumn.ReadOnly = true;
            // 
            // colOrderServiceType
            // 
            resources.ApplyResources(this.colOrderServiceType, "colOrderServiceType");
            this.colOrderServiceType.FieldName = "OrderType.OrderServiceType";
            this.colOrderServiceType.Name = "colOrderServiceType";
            this.colOrderServiceType.OptionsColumn.AllowEdit = false;
            this.colOrderServiceType.OptionsColumn.ReadOnly = true;
            // 
            // colDeliverySum
            // 
            this.colDeliverySum.BoundedDataId = null;
            resources.ApplyResources(this.colDeliverySum, "colDeliverySum");
            this.colDeliverySum.DisplayFormat.FormatString = "n2";
            this.colDeliverySum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colDeliverySum.FieldName = "DeliverySum";
            this.colDeliverySum.Name = "colDeliverySum";
            this.colDeliverySum.OptionsColumn.AllowEdit = false;
            this.colDeliverySum.OptionsColumn.ReadOnly = true;
            this.colDeliverySum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("colDeliverySum.Summary"))), resources.GetString("colDeliverySum.Summary1"), resources.GetString("colDeliverySum.Summary2"))});
            // 
            // colDeliveryDiscountSum
            // 
            this.colDeliveryDiscountSum.BoundedDataId = null;
            resources.ApplyResources(this.colDeliveryDiscountSum, "colDeliveryDiscountSum");
            this.colDeliveryDiscountSum.DisplayFormat.FormatString = "n2";
            this.colDeliveryDiscountSum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colDeliveryDiscountSum.FieldName = "DiscountSum";
            this.colDeliveryDiscountSum.Name = "colDeliveryDiscountSum";
            this.colDeliveryDiscountSum.OptionsColumn.AllowEdit = false;
            this.colDeliveryDiscountSum.OptionsColumn.ReadOnly = true;
            this.colDeliveryDiscountSum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("colDeliveryDiscountSum.Summary"))), resources.GetString("colDeliveryDiscountSum.Summary1"), resources.GetString("colDeliveryDiscountSum.Summary2"))});
            // 
            // colDeliveryPoint
            // 
            resources.ApplyResources(this.colDeliveryPoint, "colDeliveryPoint");
            this.colDeliveryPoint.FieldName = "DeliveryTerminalName";
            this.colDeliveryPoint.Name = "colDeliveryPoint";
            this.colDeliveryPoint.OptionsColumn.AllowEdit = false;
            this.colDeliveryPoint.OptionsColumn.ReadOnly = true;
            // 
            // colCustomerName
            // 
            resources.ApplyResources(this.colCustomerName, "colCustomerName");
            this.colCustomerName.FieldName = "CustomerName";
            this.colCustomerName.Name = "colCustomerName";
            this.colCustomerName.OptionsColumn.AllowEdit = false;
            this.colCustomerName.OptionsColumn.ReadOnly = true;
            // 
            // colPhoneNumber
            // 
            resources.ApplyResources(this.colPhoneNumber, "colPhoneNumber");
            this.colPhoneNumber.FieldName = "PhoneNumber";
            this.colPhoneNumber.Name = "colPhoneNumber";
            this.colPhoneNumber.OptionsColumn.AllowEdit = false;
            this.colPhoneNumber.OptionsColumn.ReadOnly = true;
            // 
            // colCardNumber
            // 
            resources.ApplyResources(this.colCardNumber, "colCardNumber");
            this.colCardNumber.FieldName = "CardNumber";
            this.colCardNumber.Name = "colCardNumber";
            this.colCardNumber.OptionsColumn.AllowEdit = false;
            this.colCardNumber.OptionsColumn.ReadOnly = true;
            // 
            // colAddress
            // 
            resources.ApplyResources(this.colAddress, "colAddress");
            this.colAddress.ColumnEdit = this.itemMemoAddress;
            this.colAddress.FieldName = "Address";
            this.colAddress.Name = "colAddress";
            // 
            // itemMemoAddress
            // 
            resources.ApplyResources(this.itemMemoAddress, "itemMemoAddress");
            this.itemMemoAddress.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("itemMemoAddress.Buttons"))))});
            this.itemMemoAddress.Name = "itemMemoAddress";
            this.itemMemoAddress.ReadOnly = true;
            this.itemMemoAddress.ShowIcon = false;
            // 
            // colDeliveryOperator
            // 
            resources.ApplyResources(this.colDeliveryOperator, "colDeliveryOperator");
            this.colDeliveryOperator.FieldName = "DeliveryOperator";
            this.colDeliveryOperator.Name = "colDeliveryOperator";
            this.colDeliveryOperator.OptionsColumn.AllowEdit = false;
            this.colDeliveryOperator.OptionsColumn.ReadOnly = true;
            this.colDeliveryOperator.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
            // 
            // colMarketingSource
            // 
            resources.ApplyResources(this.colMarketingSource, "colMarketingSource");
            this.colMarketingSource.FieldName = "MarketingSource";
            this.colMarketingSource.Name = "colMarketingSource";
            this.colMarketingSource.OptionsColumn.AllowEdit = false;
            this.colMarketingSource.OptionsColumn.ReadOnly = true;
            // 
            // colCourier
            // 
            resources.ApplyResources(this.colCourier, "colCourier");
            this.colCourier.FieldName = "Courier";
            this.colCourier.Name = "colCourier";
            this.colCourier.OptionsColumn.AllowEdit = false;
            this.colCourier.OptionsColumn.ReadOnly = true;
            // 
            // colRegion
            // 
            resources.ApplyResources(this.colRegion, "colRegion");
            this.colRegion.FieldName = "Region";
            this.colRegion.Name = "colRegion";
            this.colRegion.OptionsColumn.AllowEdit = false;
            this.colRegion.OptionsColumn.ReadOnly = true;
            // 
            // colComment
            // 
            resources.ApplyResources(this.colComment, "colComment");
            this.colComment.FieldName = "Comment";
            this.colComment.Name = "colComment";
            this.colComment.OptionsColumn.AllowEdit = false;
            this.colComment.OptionsColumn.ReadOnly = true;
            // 
            // colCustomerSurName
            // 
            resources.ApplyResources(this.colCustomerSurName, "colCustomerSurName");
            this.colCustomerSurName.FieldName = "CustomerSurName";
            this.colCustomerSurName.Name = "colCustomerSurName";
            this.colCustomerSurName.OptionsColumn.AllowEdit = false;
            this.colCustomerSurName.OptionsColumn.ReadOnly = true;
            // 
            // colCity
            // 
            resources.ApplyResources(this.colCity, "colCity");
            this.colCity.FieldName = "City";
            this.colCity.Name = "colCity";
            this.colCity.OptionsColumn.AllowEdit = false;
            this.colCity.OptionsColumn.ReadOnly = true;
            // 
            // colStreet
            // 
            resources.ApplyResources(this.colStreet, "colStreet");
            this.colStreet.FieldName = "Street";
            this.colStreet.Name = "colStreet";
            this.colStreet.OptionsColumn.AllowEdit = false;
            this.colStreet.OptionsColumn.ReadOnly = true;
            // 
            // colHouse
            // 
            resources.ApplyResources(this.colHouse, "colHouse");
            this.colHouse.FieldName = "House";
            this.colHouse.Name = "colHouse";
            this.colHouse.OptionsColumn.AllowEdit = false;
            this.colHouse.OptionsColumn.ReadOnly = true;
            // 
            // colFlat
            // 
            resources.ApplyResources(this.colFlat, "colFlat");
            this.colFlat.FieldName = "Flat";
            this.colFlat.Name = "colFlat";
            this.colFlat.OptionsColumn.AllowEdit = false;
            this.colFlat.OptionsColumn.ReadOnly = true;
            // 
            // colAddressAdditionalInfo
            // 
            resources.ApplyResources(this.colAddressAdditionalInfo, "colAddressAdditionalInfo");
            this.colAddressAdditionalInfo.FieldName = "AddressAdditionalInfo";
            this.colAddressAdditionalInfo.Name = "colAddressAdditionalInfo";
            this.colAddressAdditionalInfo.OptionsColumn.AllowEdit = false;
            this.colAddressAdditionalInfo.OptionsColumn.ReadOnly = true;
            // 
            // colEmail
            // 
            resources.ApplyResources(this.colEmail, "colEmail");
            this.colEmail.FieldName = "Email";
            this.colEmail.Name = "colEmail";
            this.colEmail.OptionsColumn.AllowEdit = false;
            this.colEmail.OptionsColumn.ReadOnly = true;
            // 
            // colDeliveryCancelCause
            // 
            resources.ApplyResources(this.colDeliveryCancelCause, "colDeliveryCancelCause");
            this.colDeliveryCancelCause.FieldName = "DeliveryCancelCause";
            this.colDeliveryCancelCause.Name = "colDeliveryCancelCause";
            this.colDeliveryCancelCause.OptionsColumn.AllowEdit = false;
            this.colDeliveryCancelCause.OptionsColumn.ReadOnly = true;
            // 
            // colDeliveryCancelComment
            // 
            resources.ApplyResources(this.colDeliveryCancelComment, "colDeliveryCancelComment");
            this.colDeliveryCancelComment.FieldName = "DeliveryCancelComment";
            this.colDeliveryCancelComment.Name = "colDeliveryCancelComment";
            this.colDeliveryCancelComment.OptionsColumn.AllowEdit = false;
            this.colDeliveryCancelComment.OptionsColumn.ReadOnly = true;
            // 
            // colDeliveryConception
            // 
            resources.ApplyResources(this.colDeliveryConception, "colDeliveryConception");
            this.colDeliveryConception.FieldName = "Conception";
            this.colDeliveryConception.Name = "colDeliveryConception";
            this.colDeliveryConception.OptionsColumn.AllowEdit = false;
            this.colDeliveryConception.OptionsColumn.ReadOnly = true;
            // 
            // colSourceKey
            // 
            resources.ApplyResources(this.colSourceKey, "colSourceKey");
            this.colSourceKey.FieldName = "SourceKey";
            this.colSourceKey.Name = "colSourceKey";
            this.colSourceKey.OptionsColumn.AllowEdit = false;
            this.colSourceKey.OptionsColumn.ReadOnly = true;
            // 
            // colProblem
            // 
            resources.ApplyResources(this.colProblem, "colProblem");
            this.colProblem.ColumnEdit = this.itemMemoError;
            this.colProblem.FieldName = "Error";
            this.colProblem.Name = "colProblem";
            // 
            // itemMemoError
            // 
            resources.ApplyResources(this.itemMemoError, "itemMemoError");
            this.itemMemoError.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("itemMemoError.Buttons"))))});
            this.itemMemoError.Name = "itemMemoError";
            this.itemMemoError.ReadOnly = true;
            this.itemMemoError.ShowIcon = false;
            // 
            // colProductListStringView
            // 
            resources.ApplyResources(this.colProductListStringView, "colProductListStringView");
            this.colProductListStringView.FieldName = "ProductListStringView";
            this.colProductListStringView.Name = "colProductListStringView";
            this.colProductListStringView.OptionsColumn.AllowEdit = false;
            this.colProductListStringView.OptionsColumn.ReadOnly = true;
            // 
            // colDeliveryStatusDescription
            // 
            resources.ApplyResources(this.colDeliveryStatusDescription, "colDeliveryStatusDescription");
            this.colDeliveryStatusDescription.FieldName = "DeliveryStatusFullDescription";
            this.colDeliveryStatusDescription.Name = "colDeliveryStatusDescription";
            this.colDeliveryStatusDescription.OptionsColumn.AllowEdit = false;
            this.colDeliveryStatusDescription.OptionsColumn.ReadOnly = true;
            // 
            // colHasOpinion
            // 
            this.colHasOpinion.BoundedDataId = null;
            resources.ApplyResources(this.colHasOpinion, "colHasOpinion");
            this.colHasOpinion.FieldName = "HasOpinion";
            this.colHasOpinion.Name = "colHasOpinion";
            this.colHasOpinion.OptionsColumn.AllowEdit = false;
            this.colHasOpinion.OptionsColumn.ReadOnly = true;
            // 
            // colAvgMark
            // 
            this.colAvgMark.BoundedDataId = null;
            resources.ApplyResources(this.colAvgMark, "colAvgMark");
            this.colAvgMark.FieldName = "AvgMark";
            this.colAvgMark.Name = "colAvgMark";
            this.colAvgMark.OptionsColumn.AllowEdit = false;
            this.colAvgMark.OptionsColumn.ReadOnly = true;
            // 
            // colDateLastCustomerSurvey
            // 
            this.colDateLastCustomerSurvey.BoundedDataId = null;
            resources.ApplyResources(this.colDateLastCustomerSurvey, "colDateLastCustomerSurvey");
            this.colDateLastCustomerSurvey.DisplayFormat.FormatString = "d";
            this.colDateLastCustomerSurvey.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDateLastCustomerSurvey.FieldName = "DateLatestSurvey";
            this.colDateLastCustomerSurvey.Name = "colDateLastCustomerSurvey";
            this.colDateLastCustomerSurvey.OptionsColumn.AllowEdit = false;
            this.colDateLastCustomerSurvey.OptionsColumn.ReadOnly = true;
            // 
            // colReceivesOrderStatusNotifications
            // 
            resources.ApplyResources(this.colReceivesOrderStatusNotifications, "colReceivesOrderStatusNotifications");
            this.colReceivesOrderStatusNotifications.FieldName = "CustomerReceivesOrderStatusNotifications";
            this.colReceivesOrderStatusNotifications.Name = "colReceivesOrderStatusNotifications";
            // 
            // colRecievesLoyaltyNotifications
            // 
            resources.ApplyResources(this.colRecievesLoyaltyNotifications, "colRecievesLoyaltyNotifications");
            this.colRecievesLoyaltyNotifications.FieldName = "CustomerReceivesLoyaltySystemNotifications";
            this.colRecievesLoyaltyNotifications.Name = "colRecievesLoyaltyNotifications";
            // 
            // colCustomerRecievesPromotionalNotifications
            // 
            resources.ApplyResources(this.colCustomerRecievesPromotionalNotifications, "colCustomerRecievesPromotionalNotifications");
            this.colCustomerRecievesPromotionalNotifications.FieldName = "CustomerReceivesPromotionalNotifications";
            this.colCustomerRecievesPromotionalNotifications.Name = "colCustomerRecievesPromotionalNotifications";
            // 
            // toolTipController
            // 
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            // 
            // buttonView
            // 
            resources.ApplyResources(this.buttonView, "buttonView");
            this.buttonView.Name = "buttonView";
            this.buttonView.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonCreate
            // 
            resources.ApplyResources(this.buttonCreate, "buttonCreate");
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // searchControl
            // 
            this.searchControl.AllowCustomSearch = false;
            this.searchControl.AllowDeliverySearch = true;
            this.searchControl.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("searchControl.Appearance.BackColor")));
            this.searchControl.Appearance.Options.UseBackColor = true;
            this.searchControl.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            resources.ApplyResources(this.searchControl, "searchControl");
            this.searchControl.Name = "searchControl";
            this.searchControl.SourceGrid = this.gridDeliveries;
            // 
            // buttonRefresh
            // 
            resources.ApplyResources(this.buttonRefresh, "buttonRefresh");
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.SubscribedControls = new Brarovo.Framework.UI.Common.ActiveButton.SubscribedControlWrap[0];
            this.buttonRefresh.Type = Brarovo.Framework.UI.Common.ActiveButtonType.Refresh;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // DeliveryOrderGridControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridDeliveries);
            this.Controls.Add(this.panelControlHeader);
            this.Name = "DeliveryOrderGridControl";
            ((System.ComponentModel.ISupportInitialize)(this.panelControlHeader)).EndInit();
            this.panelControlHeader.ResumeLayout(false);
            this.panelControlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDeliveries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewDeliveries)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemMemoAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemMemoError)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Container for designer components such as the binding source and tooltip controller;
        /// Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControlHeader;
        private DevExpress.XtraEditors.SimpleButton buttonView;
        private DevExpress.XtraEditors.SimpleButton buttonCreate;
        private Brarovo.UI.Common.BrarovoGridSearchControl searchControl;
        private Brarovo.Framework.UI.Common.ActiveButton buttonRefresh;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGrid gridDeliveries;
        /// <summary>
        /// The grid's main view; row filtering, cell drawing, display text and focus events are all
        /// handled on it.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView viewDeliveries;
        private System.Windows.Forms.BindingSource bindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryOrderTime;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryStatus;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn colDeliverySum;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryPoint;
        private DevExpress.XtraGrid.Columns.GridColumn colCourier;
        private DevExpress.XtraGrid.Columns.GridColumn colRegion;
        private DevExpress.XtraGrid.Columns.GridColumn colComment;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerName;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerSurName;
        private DevExpress.XtraGrid.Columns.GridColumn colPhoneNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colStreet;
        private DevExpress.XtraGrid.Columns.GridColumn colHouse;
        private DevExpress.XtraGrid.Columns.GridColumn colFlat;
        private DevExpress.XtraGrid.Columns.GridColumn colAddressAdditionalInfo;
        private DevExpress.XtraGrid.Columns.GridColumn colCardNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colEmail;
        private Brarovo.UI.Common.PeriodControl periodControlDelivery;
        /// <summary>
        /// Bound to DeliveryNumberWrapper, not to a plain number, and coloured by CustomDrawCell.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryNumber;
        private Brarovo.UI.Common.ExcelExportControl excelExportControl;
        private Brarovo.Framework.UI.Common.DropDownListSelector dropDownDeliveryStatusSelector;
        private DevExpress.XtraGrid.Columns.GridColumn colAddress;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit itemMemoAddress;
        private DevExpress.XtraEditors.CheckEdit checkEditAutoUpdate;
        private DevExpress.Utils.ToolTipController toolTipController;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryCancelCause;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryConception;
        private DevExpress.XtraGrid.Columns.GridColumn colSourceKey;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn colDeliveryDiscountSum;
        private DevExpress.XtraGrid.Columns.GridColumn colProductListStringView;
        private DevExpress.XtraGrid.Columns.GridColumn colCity;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryOperator;
        /// <summary>
        /// Shows the record's Error text through the read-only memo editor; rows with an error are
        /// also the ones that bypass the status filter.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colProblem;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit itemMemoError;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryStatusDescription;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderType;
        private Brarovo.UI.Common.BrarovoPbxControl brarovoPbxControl;
        private DevExpress.XtraGrid.Columns.GridColumn colOrderServiceType;
        private DevExpress.XtraGrid.Columns.GridColumn colMarketingSource;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn colHasOpinion;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn colAvgMark;
        /// <summary>
        /// Its display text is blanked by CustomColumnDisplayText once the absolute minutes reach
        /// the configured maximum.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colMinutesTillDelivery;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGridColumn colDateLastCustomerSurvey;
        private DevExpress.XtraGrid.Columns.GridColumn colReceivesOrderStatusNotifications;
        private DevExpress.XtraGrid.Columns.GridColumn colDeliveryCancelComment;
        private DevExpress.XtraGrid.Columns.GridColumn colRecievesLoyaltyNotifications;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerRecievesPromotionalNotifications;
    }
}
