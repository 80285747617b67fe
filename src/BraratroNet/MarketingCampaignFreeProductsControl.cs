/*
 * Wizard page where the user picks free gifts for the order, shown over the supplied wizard model.
 * The grid lists the model's FreeProducts with a read-only Name column and an integer Amount
 * editor capped at 1. Labels show the customer's name and phone, the model's OrderSumText and a
 * warning bound to FreeProductsNotSelectedText. The grid's source is chained to bindingSource
 * through the FreeProducts member, so it fills only once the constructor points bindingSource at
 * the model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Controls.BrarovoGrid;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    ///     Страница выбора бесплатных подарков
    /// </summary>
    internal sealed class MarketingCampaignFreeProductsControl : BraratroNetWizardControl.WizardPage
    {
        private readonly BraratroNetWizardModel model;

        private IContainer components;
        private Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGrid gridFreeProducts;
        private GridView gridViewFreeProducts;
        private GridColumn colName;
        private GridColumn colAmount;
        private RepositoryItemSpinEdit spinEditAmount;
        private LayoutControl layoutControl2;
        private LayoutControlGroup layoutControlGroup5;
        private SimpleLabelItem simpleLabelItem1;
        private SimpleLabelItem simpleLabelItem2;
        private SimpleLabelItem simpleLabelItem4;
        private SimpleLabelItem simpleLabelItem5;
        private EmptySpaceItem emptySpaceItem1;
        private EmptySpaceItem emptySpaceItem2;
        private EmptySpaceItem emptySpaceItem3;
        private SimpleLabelItem lblPaymentText;
        private SimpleLabelItem simpleLabelItem6;
        private LabelControl lblPresentsNotAddedWarning;
        private BindingSource bindingSource;
        private BindingSource customerBindingSource;
        private BindingSource freeProductsBindingSource;

        public MarketingCampaignFreeProductsControl(BraratroNetWizardModel model)
        {
            if (model == null) throw new ArgumentNullException("model");

            this.model = model;
            InitializeComponent();

            // The designer sets only types on the binding sources, so the instances must be
            // assigned after InitializeComponent creates them; this assignment also feeds the
            // chained grid source.
            bindingSource.DataSource = this.model;
            customerBindingSource.DataSource = this.model.CustomerAuthorizationInfo;
        }

        public override string GetPageTitle()
        {
            // A null RealPaymentType passes the cast but throws on Name; any other type that is
            // not a LocalizableNamePersistedEntity throws InvalidCastException.
            return string.Format(Resources.WizardPageFreeProductsTitleFormat, ((LocalizableNamePersistedEntity) model.RealPaymentType).Name);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                // The container owns the three binding sources created in InitializeComponent.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MarketingCampaignFreeProductsControl));
            DefaultMenuItemsFactory defaultMenuItemsFactory1 = new DefaultMenuItemsFactory();
            this.gridFreeProducts = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGrid();
            this.freeProductsBindingSource = new BindingSource(this.components);
            this.bindingSource = new BindingSource(this.components);
            this.gridViewFreeProducts = new GridView();
            this.colName = new GridColumn();
            this.colAmount = new GridColumn();
            this.spinEditAmount = new RepositoryItemSpinEdit();
            this.layoutControl2 = new LayoutControl();
            this.layoutControlGroup5 = new LayoutControlGroup();
            this.simpleLabelItem1 = new SimpleLabelItem();
            this.simpleLabelItem2 = new SimpleLabelItem();
            this.simpleLabelItem4 = new SimpleLabelItem();
            this.customerBindingSource = new BindingSource(this.components);
            this.simpleLabelItem5 = new SimpleLabelItem();
            this.emptySpaceItem1 = new EmptySpaceItem();
            this.emptySpaceItem2 = new EmptySpaceItem();
            this.emptySpaceItem3 = new EmptySpaceItem();
            this.lblPaymentText = new SimpleLabelItem();
            this.simpleLabelItem6 = new SimpleLabelItem();
            this.lblPresentsNotAddedWarning = new LabelControl();
            ((ISupportInitialize)(this.gridFreeProducts)).BeginInit();
            ((ISupportInitialize)(this.freeProductsBindingSource)).BeginInit();
            ((ISupportInitialize)(this.bindingSource)).BeginInit();
            ((ISupportInitialize)(this.gridViewFreeProducts)).BeginInit();
            ((ISupportInitialize)(this.spinEditAmount)).BeginInit();
            ((ISupportInitialize)(this.layoutControl2)).BeginInit();
            ((ISupportInitialize)(this.layoutControlGroup5)).BeginInit();
            ((ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((ISupportInitialize)(this.simpleLabelItem2)).BeginInit();
            ((ISupportInitialize)(this.simpleLabelItem4)).BeginInit();
            ((ISupportInitialize)(this.customerBindingSource)).BeginInit();
            ((ISupportInitialize)(this.simpleLabelItem5)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((ISupportInitialize)(this.lblPaymentText)).BeginInit();
            ((ISupportInitialize)(this.simpleLabelItem6)).BeginInit();
            this.SuspendLayout();
            // 
            // gridFreeProducts
            // 
            this.gridFreeProducts.ColumnsRemovingAvailable = true;
            this.gridFreeProducts.DataSource = this.freeProductsBindingSource;
            resources.ApplyResources(this.gridFreeProducts, "gridFreeProducts");
            this.gridFreeProducts.MainView = this.gridViewFreeProducts;
            this.gridFreeProducts.MenuItemsFactory = defaultMenuItemsFactory1;
            this.gridFreeProducts.Name = "gridFreeProducts";
            this.gridFreeProducts.RepositoryItems.AddRange(new RepositoryItem[] {
            this.spinEditAmount});
            this.gridFreeProducts.RestoreLayout = true;
            this.gridFreeProducts.ShowAddMenuItem = false;
            this.gridFreeProducts.ShowClipboardMenu = false;
            this.gridFreeProducts.ShowContextMenu = false;
            this.gridFreeProducts.ShowDeleteMenuItem = false;
            this.gridFreeProducts.ShowEditMenuItem = false;
            this.gridFreeProducts.UseMultyColumnSortHelper = false;
            this.gridFreeProducts.ViewCollection.AddRange(new BaseView[] {
            this.gridViewFreeProducts});
            // 
            // freeProductsBindingSource
            // 
            this.freeProductsBindingSource.DataMember = "FreeProducts";
            this.freeProductsBindingSource.DataSource = this.bindingSource;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(BraratroNetWizardModel);
            // 
            // gridViewFreeProducts
            // 
            this.gridViewFreeProducts.Appearance.FocusedCell.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.FocusedCell.BackColor")));
            this.gridViewFreeProducts.Appearance.FocusedCell.ForeColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.FocusedCell.ForeColor")));
            this.gridViewFreeProducts.Appearance.FocusedCell.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.FocusedCell.Options.UseForeColor = true;
            this.gridViewFreeProducts.Appearance.FocusedRow.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.FocusedRow.BackColor")));
            this.gridViewFreeProducts.Appearance.FocusedRow.ForeColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.FocusedRow.ForeColor")));
            this.gridViewFreeProducts.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gridViewFreeProducts.Appearance.HideSelectionRow.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.HideSelectionRow.BackColor")));
            this.gridViewFreeProducts.Appearance.HideSelectionRow.ForeColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.HideSelectionRow.ForeColor")));
            this.gridViewFreeProducts.Appearance.HideSelectionRow.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.HideSelectionRow.Options.UseForeColor = true;
            this.gridViewFreeProducts.Appearance.HorzLine.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.HorzLine.BackColor")));
            this.gridViewFreeProducts.Appearance.HorzLine.ForeColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.HorzLine.ForeColor")));
            this.gridViewFreeProducts.Appearance.HorzLine.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.HorzLine.Options.UseForeColor = true;
            this.gridViewFreeProducts.Appearance.OddRow.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.OddRow.BackColor")));
            this.gridViewFreeProducts.Appearance.OddRow.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.SelectedRow.BackColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.SelectedRow.BackColor")));
            this.gridViewFreeProducts.Appearance.SelectedRow.ForeColor = ((Color)(resources.GetObject("gridViewFreeProducts.Appearance.SelectedRow.ForeColor")));
            this.gridViewFreeProducts.Appearance.SelectedRow.Options.UseBackColor = true;
            this.gridViewFreeProducts.Appearance.SelectedRow.Options.UseForeColor = true;
            this.gridViewFreeProducts.Columns.AddRange(new GridColumn[] {
            this.colName,
            this.colAmount});
            this.gridViewFreeProducts.GridControl = this.gridFreeProducts;
            this.gridViewFreeProducts.Name = "gridViewFreeProducts";
            this.gridViewFreeProducts.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewFreeProducts.OptionsCustomization.AllowFilter = false;
            this.gridViewFreeProducts.OptionsCustomization.AllowGroup = false;
            this.gridViewFreeProducts.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridViewFreeProducts.OptionsMenu.EnableColumnMenu = false;
            this.gridViewFreeProducts.OptionsMenu.EnableFooterMenu = false;
            this.gridViewFreeProducts.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewFreeProducts.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gridViewFreeProducts.OptionsView.EnableAppearanceOddRow = true;
            this.gridViewFreeProducts.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridViewFreeProducts.OptionsView.ShowGroupPanel = false;
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.ReadOnly = true;
            // 
            // colAmount
            // 
            resources.ApplyResources(this.colAmount, "colAmount");
            this.colAmount.ColumnEdit = this.spinEditAmount;
            this.colAmount.DisplayFormat.FormatString = "n0";
            this.colAmount.DisplayFormat.FormatType = FormatType.Numeric;
            this.colAmount.FieldName = "Amount";
            this.colAmount.Name = "colAmount";
            this.colAmount.OptionsColumn.AllowSort = DefaultBoolean.False;
            // 
            // spinEditAmount
            // 
            resources.ApplyResources(this.spinEditAmount, "spinEditAmount");
            this.spinEditAmount.Buttons.AddRange(new EditorButton[] {
            new EditorButton()});
            this.spinEditAmount.DisplayFormat.FormatString = "n0";
            this.spinEditAmount.DisplayFormat.FormatType = FormatType.Numeric;
            this.spinEditAmount.EditFormat.FormatString = "n0";
            this.spinEditAmount.EditFormat.FormatType = FormatType.Numeric;
            this.spinEditAmount.EditValueChangedFiringMode = EditValueChangedFiringMode.Buffered;
            this.spinEditAmount.IsFloatValue = false;
            this.spinEditAmount.Mask.EditMask = resources.GetString("spinEditAmount.Mask.EditMask");
            this.spinEditAmount.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("spinEditAmount.Mask.UseMaskAsDisplayFormat")));
            this.spinEditAmount.MaxValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spinEditAmount.Name = "spinEditAmount";
            this.spinEditAmount.ValidateOnEnterKey = true;
            // 
            // layoutControl2
            // 
            resources.ApplyResources(this.layoutControl2, "layoutControl2");
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(776, 426, 509, 350);
            this.layoutControl2.Root = this.layoutControlGroup5;
            // 
            // layoutControlGroup5
            // 
            resources.ApplyResources(this.layoutControlGroup5, "layoutControlGroup5");
            this.layoutControlGroup5.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.layoutControlGroup5.GroupBordersVisible = false;
            this.layoutControlGroup5.Items.AddRange(new BaseLayoutItem[] {
            this.simpleLabelItem1,
            this.simpleLabelItem2,
            this.simpleLabelItem4,
            this.simpleLabelItem5,
            this.emptySpaceItem1,
            this.emptySpaceItem2,
            this.emptySpaceItem3,
            this.lblPaymentText,
            this.simpleLabelItem6});
            this.layoutControlGroup5.Location = new Point(0, 0);
            this.layoutControlGroup5.Name = "Root";
            this.layoutControlGroup5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup5.Size = new Size(483, 50);
            this.layoutControlGroup5.TextVisible = false;
            // 
            // simpleLabelItem1
            // 
            this.simpleLabelItem1.AllowHotTrack = false;
            this.simpleLabelItem1.AppearanceItemCaption.Font = ((Font)(resources.GetObject("simpleLabelItem1.AppearanceItemCaption.Font")));
            this.simpleLabelItem1.AppearanceItemCaption.Options.UseFont = true;
            this.simpleLabelItem1.AppearanceItemCaption.Options.UseTextOptions = true;
            this.simpleLabelItem1.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.simpleLabelItem1, "simpleLabelItem1");
            this.simpleLabelItem1.Location = new Point(0, 0);
            this.simpleLabelItem1.Name = "simpleLabelItem1";
            this.simpleLabelItem1.Size = new Size(35, 18);
            this.simpleLabelItem1.TextAlignMode = TextAlignModeItem.AutoSize;
            this.simpleLabelItem1.TextSize = new Size(31, 14);
            // 
            // simpleLabelItem2
            // 
            this.simpleLabelItem2.AllowHotTrack = false;
            this.simpleLabelItem2.AppearanceItemCaption.Font = ((Font)(resources.GetObject("simpleLabelItem2.AppearanceItemCaption.Font")));
            this.simpleLabelItem2.AppearanceItemCaption.Options.UseFont = true;
            this.simpleLabelItem2.AppearanceItemCaption.Options.UseTextOptions = true;
            this.simpleLabelItem2.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.simpleLabelItem2, "simpleLabelItem2");
            this.simpleLabelItem2.Location = new Point(0, 18);
            this.simpleLabelItem2.Name = "simpleLabelItem2";
            this.simpleLabelItem2.Size = new Size(35, 32);
            this.simpleLabelItem2.TextAlignMode = TextAlignModeItem.AutoSize;
            this.simpleLabelItem2.TextSize = new Size(26, 14);
            // 
            // simpleLabelItem4
            // 
            this.simpleLabelItem4.AllowHotTrack = false;
            this.simpleLabelItem4.AppearanceItemCaption.Font = ((Font)(resources.GetObject("simpleLabelItem4.AppearanceItemCaption.Font")));
            this.simpleLabelItem4.AppearanceItemCaption.Options.UseFont = true;
            resources.ApplyResources(this.simpleLabelItem4, "simpleLabelItem4");
            this.simpleLabelItem4.DataBindings.Add(new Binding("Text", this.customerBindingSource, "CustomerName", true));
            this.simpleLabelItem4.Location = new Point(35, 0);
            this.simpleLabelItem4.Name = "simpleLabelItem3";
            this.simpleLabelItem4.Size = new Size(153, 18);
            this.simpleLabelItem4.TextAlignMode = TextAlignModeItem.AutoSize;
            this.simpleLabelItem4.TextSize = new Size(105, 14);
            // 
            // customerBindingSource
            // 
            this.customerBindingSource.DataSource = typeof(WizardCustomerAuthorizationInfo);
            // 
            // simpleLabelItem5
            // 
            this.simpleLabelItem5.AllowHotTrack = false;
            this.simpleLabelItem5.AppearanceItemCaption.Font = ((Font)(resources.GetObject("simpleLabelItem5.AppearanceItemCaption.Font")));
            this.simpleLabelItem5.AppearanceItemCaption.Options.UseFont = true;
            resources.ApplyResources(this.simpleLabelItem5, "simpleLabelItem5");
            this.simpleLabelItem5.DataBindings.Add(new Binding("Text", this.customerBindingSource, "CustomerPhone", true));
            this.simpleLabelItem5.Location = new Point(35, 18);
            this.simpleLabelItem5.Name = "simpleLabelItem4";
            this.simpleLabelItem5.Size = new Size(153, 32);
            this.simpleLabelItem5.TextAlignMode = TextAlignModeItem.AutoSize;
            this.simpleLabelItem5.TextSize = new Size(85, 14);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem1, "emptySpaceItem1");
            this.emptySpaceItem1.Location = new Point(188, 0);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new Size(10, 50);
            this.emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem2, "emptySpaceItem2");
            this.emptySpaceItem2.Location = new Point(434, 18);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new Size(49, 32);
            this.emptySpaceItem2.TextSize = new Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            resources.ApplyResources(this.emptySpaceItem3, "emptySpaceItem3");
            this.emptySpaceItem3.Location = new Point(198, 18);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new Size(236, 32);
            this.emptySpaceItem3.TextSize = new Size(0, 0);
            // 
            // lblPaymentText
            // 
            this.lblPaymentText.AllowHotTrack = false;
            this.lblPaymentText.AppearanceItemCaption.Font = ((Font)(resources.GetObject("lblPaymentText.AppearanceItemCaption.Font")));
            this.lblPaymentText.AppearanceItemCaption.Options.UseFont = true;
            this.lblPaymentText.AppearanceItemCaption.Options.UseTextOptions = true;
            this.lblPaymentText.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.lblPaymentText, "lblPaymentText");
            this.lblPaymentText.Location = new Point(198, 0);
            this.lblPaymentText.Name = "lblPaymentText";
            this.lblPaymentText.Size = new Size(236, 18);
            this.lblPaymentText.TextSize = new Size(55, 14);
            // 
            // simpleLabelItem6
            // 
            this.simpleLabelItem6.AllowHotTrack = false;
            this.simpleLabelItem6.AppearanceItemCaption.Font = ((Font)(resources.GetObject("simpleLabelItem6.AppearanceItemCaption.Font")));
            this.simpleLabelItem6.AppearanceItemCaption.Options.UseFont = true;
            this.simpleLabelItem6.AppearanceItemCaption.Options.UseTextOptions = true;
            this.simpleLabelItem6.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(this.simpleLabelItem6, "simpleLabelItem6");
            this.simpleLabelItem6.DataBindings.Add(new Binding("Text", this.bindingSource, "OrderSumText", true));
            this.simpleLabelItem6.Location = new Point(434, 0);
            this.simpleLabelItem6.Name = "simpleLabelItem5";
            this.simpleLabelItem6.Size = new Size(49, 18);
            this.simpleLabelItem6.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 10, 0, 0);
            this.simpleLabelItem6.TextAlignMode = TextAlignModeItem.AutoSize;
            this.simpleLabelItem6.TextSize = new Size(25, 14);
            // 
            // lblPresentsNotAddedWarning
            // 
            this.lblPresentsNotAddedWarning.Appearance.BackColor = ((Color)(resources.GetObject("lblPresentsNotAddedWarning.Appearance.BackColor")));
            this.lblPresentsNotAddedWarning.Appearance.Font = ((Font)(resources.GetObject("lblPresentsNotAddedWarning.Appearance.Font")));
            this.lblPresentsNotAddedWarning.Appearance.ForeColor = ((Color)(resources.GetObject("lblPresentsNotAddedWarning.Appearance.ForeColor")));
            this.lblPresentsNotAddedWarning.DataBindings.Add(new Binding("Text", this.bindingSource, "FreeProductsNotSelectedText", true, DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.lblPresentsNotAddedWarning, "lblPresentsNotAddedWarning");
            this.lblPresentsNotAddedWarning.Name = "lblPresentsNotAddedWarning";
            // 
            // MarketingCampaignFreeProductsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(this.gridFreeProducts);
            this.Controls.Add(this.lblPresentsNotAddedWarning);
            this.Controls.Add(this.layoutControl2);
            this.Name = "MarketingCampaignFreeProductsControl";
            ((ISupportInitialize)(this.gridFreeProducts)).EndInit();
            ((ISupportInitialize)(this.freeProductsBindingSource)).EndInit();
            ((ISupportInitialize)(this.bindingSource)).EndInit();
            ((ISupportInitialize)(this.gridViewFreeProducts)).EndInit();
            ((ISupportInitialize)(this.spinEditAmount)).EndInit();
            ((ISupportInitialize)(this.layoutControl2)).EndInit();
            ((ISupportInitialize)(this.layoutControlGroup5)).EndInit();
            ((ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((ISupportInitialize)(this.simpleLabelItem2)).EndInit();
            ((ISupportInitialize)(this.simpleLabelItem4)).EndInit();
            ((ISupportInitialize)(this.customerBindingSource)).EndInit();
            ((ISupportInitialize)(this.simpleLabelItem5)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((ISupportInitialize)(this.lblPaymentText)).EndInit();
            ((ISupportInitialize)(this.simpleLabelItem6)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
