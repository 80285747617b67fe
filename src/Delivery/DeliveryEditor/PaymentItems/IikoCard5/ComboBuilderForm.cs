/*
 * Builds a combo set in a dialog. The constructor places one ComboGroupControl per group of the
 * specification in groupsPanel. Every change to a group's selection asks the server for the combo
 * price, and the answer updates the sum and discount label and the list of invalid groups. OK is
 * accepted only when every group has a product and the last server answer named no incorrectly
 * filled group. The split container switches between the group list and a modifiers editor for the
 * focused group, and the footer buttons change role with it. After closing, callers read
 * SelectedProducts, ReplacedProducts and GetComboPrice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Quarimex.Pos.Contracts.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.Plugin.Delivery.Services;
using Brarovo.UI.Common.Helpers;
using OrderItemParentProductRecord = Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemParentProductRecord;
using OrderItemPersonRecord = Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemPersonRecord;
using OrderItemModifierRecord = Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords.OrderItemModifierRecord;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5
{
    internal partial class ComboBuilderForm : DevExpress.XtraEditors.XtraForm
    {
        #region Поля и свойства

        /// <summary>
        /// Gives item prices for the discount figure and owns the card controller that asks the
        /// server for the combo price.
        /// </summary>
        private readonly DeliveryEditController controller;
        /// <summary>
        /// Group whose product the modifiers button edits. It starts as the first group and changes
        /// when a group raises ProductSelected.
        /// </summary>
        private ComboGroupControl focusedGroup;

        /// <summary>
        /// Информация о доставке.
        /// </summary>
        private readonly DeliveryOrderEditRecord deliveryRecord;

        /// <summary>
        /// Список групп, заполненных некорректно.
        /// Обновляется методом RecalcSum() и запрещает выход из комбо набора при наличии
        /// </summary>
        private readonly List<Guid> invalidGroups = new List<Guid>();

        /// <summary>
        /// Высота строки элемента группы.
        /// </summary>
        private const int GroupControlRowHeight = 25;

        /// <summary>
        /// Количество видимых строк в списке элементов группы.
        /// </summary>
        private const int GroupControlRowsCount = 6;

        /// <summary>
        /// Выбранные в комбо наборе товары.
        /// </summary>
        public IEnumerable<OrderItemParentProductRecord> SelectedProducts
        {
            get
            {
                // Yields one entry per group, in panel order. A group with no parent product
                // record yields null, so the sequence can contain nulls.
                return groupsPanel.Controls.OfType<ComboGroupControl>()
                    .Select(c => c.SelectedItems.OfType<OrderItemParentProductRecord>().FirstOrDefault());
            }
        }

        /// <summary>
        /// Цена комбо набора. Рассчитывается на сервере.
        /// </summary>
        public decimal GetComboPrice()
        {
            // Blocks the caller until the server answers. A failed task rethrows here as an
            // AggregateException from Result.
            return GetComboPriceAsync().Result.Price;
        }

        /// <summary>
        /// Замещённые в комбо наборе товары.
        /// </summary>
        public IEnumerable<OrderItemParentProductRecord> ReplacedProducts
        {
            // Unlike SelectedProducts, groups without a source item are skipped rather than
            // yielding null.
            get { return groupsPanel.Controls.OfType<ComboGroupControl>().Select(c => c.SourceItem).Where(i => i != null); }
        }

        /// <summary>
        /// Модель комбо набора (группы и товары по умолчанию).
        /// </summary>
        public ComboEditModel Specification { get; private set; }
        #endregion

        #region Инициализация

        /// <summary>
        /// Builds one group control per specification group, wires its events and computes the
        /// first sum. Controls may be disabled for drafts.
        /// </summary>
        public ComboBuilderForm(ComboEditModel specification, DeliveryOrderEditRecord editRecord, DeliveryEditController controller)
        {
            InitializeComponent();
            this.controller = controller;
            labelMarketingCampaignName.Text = specification.Name;

            deliveryRecord = editRecord;
            Specification = specification;
            // Subscribed before the group controls are added, so the resize at the end of the
            // constructor already stretches them.
            groupsPanel.SizeChanged += groupsPanel_SizeChanged;
            decimal comboItemAmount;

            // The amount given to each group is the total amount of the order items whose Id is a
            // group's default item, divided by the number of groups that have a default. Example:
            // two groups with defaults and matching items of amounts 2 and 2 give (2 + 2) / 2 = 2.
            if (specification.Groups.Any(g => g.DefaultItemId.HasValue))
            {
                comboItemAmount =
                    editRecord.ItemRecords.Where(
                        i => specification.Groups.Any(g => g.DefaultItemId == i.Id))
                        .Sum(i => i.Amount) / specification.Groups.Count(g => g.DefaultItemId.HasValue);
            }
            else
            {
                // With no defaults, each group starts with amount one.
                comboItemAmount = decimal.One;
            }

            foreach (var group in specification.Groups)
            {
                // The initial width is replaced once the panel resizes, because the SizeChanged
                // handler sets every control to the panel's client width.
                var control = new ComboGroupControl { Width = groupsPanel.Width - 10, Height = 150 };
                control.RequireModifier += groupControl_RequireModifier;
                control.Init(group, editRecord, controller, comboItemAmount);
                control.ProductSelected += FocusedGroupChanged;
                // Each selection change starts a new server recalculation through RecalcSum.
                control.SelectedItems.ListChanged += SelectedItemsChangedHandler;
                groupsPanel.Controls.Add(control);
                if (focusedGroup == null)
                {
                    focusedGroup = control;
                }
            }

            // Shrinking the panel by one pixel raises SizeChanged, so groupsPanel_SizeChanged fits
            // the new controls to the client width.
            groupsPanel.Size = new Size(groupsPanel.Size.Width - 1, groupsPanel.Size.Height);

            // For a draft order the groups are shown but their selection cannot be changed.
            groupsPanel.Enabled = !editRecord.IsDraft;

            splitOrConcatButton.Visible = false;
            splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            // Runs once at start, so the sum label and invalidGroups reflect the default selection
            // before the user changes anything.
            RecalcSum();
            Disposed += ComboBuilderForm_Disposed;
        }

        /// <summary>
        /// Показывает редактирование модификаторов по требованию группы без возможности отмены.
        /// </summary>
        private void groupControl_RequireModifier()
        {
            // Cancel is hidden, so the user leaves the editor only by applying modifiers.
            ShowModifiersEdit(disableCancellation: true);
        }

        #endregion

        #region Обработка изменений

        /// <summary>
        /// Отписывает обработчики от событий групп.
        /// </summary>
        void ComboBuilderForm_Disposed(object sender, EventArgs e)
        {
            // Only ListChanged and ProductSelected are detached here. Each group control is
            // visited once.
            foreach (var g in groupsPanel.Controls.OfType<ComboGroupControl>())
            {
                g.SelectedItems.ListChanged -= SelectedItemsChangedHandler;
                g.ProductSelected -= FocusedGroupChanged;
            }
        }

        /// <summary>
        /// Обработчик, обновляющий данные о сумме комбо при изменении коллекций выбранных товаров.
        /// </summary>
        void SelectedItemsChangedHandler(object sender, EventArgs e)
        {
            RecalcSum();
        }

        /// <summary>
        /// Обновляет суммарную цену комбо.
        /// Сумма комбо рассчитывается на сервере.
        /// </summary>
        private void RecalcSum()
        {
            // The group controls are captured before the asynchronous call, and the continuation
            // reads them when the server answers.
            var groupControls = groupsPanel.Controls.OfType<ComboGroupControl>().Memoize();
            // The continuation runs on the UI synchronization context, so it may touch sumLabel.
            // It returns early if the form was disposed before the answer came.
            GetComboPriceAsync().ContinueWith(task =>
            {
                if (IsDisposed)
                {
                    return;
                }
                if (task.IsFaulted || task.IsCanceled || task.Result == null)
                {
                    // Without a server answer (a failed call gives a null result) the combo cannot
                    // be validated, so the sum is cleared and every group blocks confirmation until
                    // a later recalculation succeeds.
                    sumLabel.Text = String.Empty;
                    invalidGroups.Set(Specification.Groups.Select(g => g.SourceId));
                    if (task.Exception != null)
                    {
                        // Only a real exception produces a message. A null result alone just
                        // clears the sum.
                        GuiUtil.ShowErrorMessage(this, task.Exception.GetBaseException().Message);
                    }
                    return;
                }
                var priceResult = task.Result;
                // A sum is shown only when every group has a product and the server reported no
                // badly filled group.
                if (groupControls.All(c => c.SelectedItems.Any(i => i.Product != null))
                                    && priceResult.IncorrectlyFilledGroups.IsEmpty())
                {
                    // The combo price from the server plus the sums of any selected modifiers.
                    var sum = priceResult.Price +
                              groupControls.SelectMany(c => c.SelectedItems).OfType<OrderItemModifierRecord>().Sum(m => m.Sum);
                    // Full price of every selected item with a product: its price from the
                    // controller, with a flag telling whether it is a modifier, times its amount.
                    // The label shows the difference as the discount. Example: items at 300 and
                    // 200 and a combo price of 400 give a sum of 400 and a discount of 100.
                    var sumForCalculateDiscount = groupControls.SelectMany(c => c.SelectedItems)
                        .OfType<OrderItemRecordBase>()
                        .Where(i => i.Product != null)
                        .Sum(i => controller.GetPrice(i, deliveryRecord, i is OrderItemModifierRecord) * i.Amount);
                    sumLabel.Text = string.Format(Resources.ComboSumAndDiscount, sum, sumForCalculateDiscount - sum);
                }
                else
                {
                    sumLabel.Text = String.Empty;
                }
                // Updated even when the sum is cleared, so the OK check always follows the last
                // server answer.
                invalidGroups.Set(priceResult.IncorrectlyFilledGroups);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private System.Threading.Tasks.Task<CalculateComboPriceResult> GetComboPriceAsync()
        {
            // Only groups that have a product go into the request, keyed by ComboGroupId. Each
            // value is the group's first parent product record. ToDictionary throws if two groups
            // share an id.
            var comboApplication = groupsPanel.Controls.OfType<ComboGroupControl>().Memoize().Where(
                c => c.SelectedItems.Any(i => i.Product != null))
                .ToDictionary(c => c.ComboGroupId, c => c.SelectedItems.OfType<OrderItemParentProductRecord>().FirstOrDefault());
            // Discounts already applied to the order are calculated without rounding and sent
            // along with the request.
            var appliedBonuses = ServiceFactory.Instance.DiscountsService.CalculateOrderDiscounts(deliveryRecord,
                                                                                                  deliveryRecord.DiscountItems,
                                                                                                  withoutRoundDiscount: true);
            return controller.BraratroCard5Controller.GetComboPrice(Specification.SourceId, comboApplication, appliedBonuses);
        }

        /// <summary>
        /// Обработчик события, вызываемый когда пользователь делает фокус на одном из товаров в комбо. Этот товар становится текущим.
        /// </summary>
        private void FocusedGroupChanged(ComboGroupControl group)
        {
            focusedGroup = group;
            // The modifiers button is enabled only if the newly focused group allows modifier
            // editing.
            buttonModifers.Enabled = focusedGroup.ModifiersCanBeEdited;
        }

        private void groupsPanel_SizeChanged(object sender, EventArgs e)
        {
            groupsPanel.SuspendLayout();
            foreach (Control control in groupsPanel.Controls)
            {
                // Every group control is stretched to the panel's client width. The layout is
                // suspended so this happens in one pass.
                control.Width = groupsPanel.ClientSize.Width;
            }
            groupsPanel.ResumeLayout();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // In the group list, Cancel closes the dialog. In the modifiers editor it returns to
            // the list without applying the changes.
            if (splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Panel1)
        {
            DialogResult = DialogResult.Cancel;
            Close();
            }
            else
            {
                ShowGroupsList();
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // First check: groups without any product are listed by name. The invalid-groups check
            // runs only after this one passes.
            var notChosenGroups = groupsPanel.Controls.OfType<ComboGroupControl>()
                .Where(c => c.SelectedItems.All(sp => sp.Product == null)).Memoize();
            if (notChosenGroups.Any())
            {
                GuiUtil.ShowErrorMessage(this, string.Format(
                    Resources.ComboProductsUnchosen,
                    string.Join(", ", notChosenGroups.Select(c => c.Model.Name))));
                return;
            }
            if (invalidGroups.Any())
            {
                // Ids from the last server answer are shown as group names, found by matching
                // SourceId in the specification.
                GuiUtil.ShowErrorMessage(this, string.Format(
                    Resources.ComboProductsInvalid,
                    string.Join(", ", invalidGroups.Select(ig => Specification.Groups.First(g => g.SourceId == ig).Name))));
                return;
            }

    DialogResult = DialogResult.OK;
            Close();
        }

        private void splitOrConcatButton_Click(object sender, EventArgs e)
        {
            deliveryOrderModifersControl1.SplitOrConcat();
        }

        /// <summary>
        /// Нажатие на кнопку "модификаторы..." открывает редактирование модификаторов выбранного товара.
        /// Кнопка преобразовывается в "применить" после открытия редактирования модификаторов.
        /// </summary>
        private void buttonModifers_Click(object sender, EventArgs e)
        {
            // In the group list the button opens the editor, and only when the focused group has a
            // product. In the editor the same button validates and applies.
            if (splitContainerControl1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Panel1)
            {
                if (focusedGroup != null)
                {
                    if (focusedGroup.SelectedItems.Any(i => i.Product != null))
                    {
                        ShowModifiersEdit(disableCancellation: false);
                    }
                }
                return;
            }
            if (!deliveryOrderModifersControl1.ValidateModel())
            {
                return;
            }
            // The edited modifiers go to the focused group's first parent product record, and then
            // the group list is shown again.
            focusedGroup.SetModifiers(focusedGroup.SelectedItems.OfType<OrderItemParentProductRecord>().First(),
                                      deliveryOrderModifersControl1.ViewModel);
            ShowGroupsList();
        }
 
        private void ShowGroupsList()
        {
            // Restores the group-list state that ShowModifiersEdit changed, including the OK and
            // Cancel buttons.
            buttonModifers.Text = Resources.ModifiersAndSizes;
            splitOrConcatButton.Visible = false;
            splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            buttonCancel.Visible = true;
            buttonOk.Visible = true;
        }

        private void ShowModifiersEdit(bool disableCancellation)
        {
            buttonModifers.Text = Resources.ApplyModifiers;
            splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
            // The editor panel replaces the groups. OK is hidden so the combo cannot be confirmed
            // while modifiers are being edited.
            splitContainerControl1.Visible = true;
            buttonOk.Visible = false;
            if (disableCancellation)
            {
                buttonCancel.Visible = false;
            }
            // Fills the editor from the focused group. The returned view model decides whether the
            // split/concat button is offered.
            var viewModel = focusedGroup.SetModifiersData(deliveryOrderModifersControl1);
            splitOrConcatButton.Visible = viewModel.CanSplitItem;
        }
        #endregion
    }
}
