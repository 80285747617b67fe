using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

using Brarovo.Common.DeliveryRestrictions;
using Brarovo.Data;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.UI.Common.Controls.BrarovoLookUpEdit;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;


namespace Brarovo.Plugin.Delivery
{
    internal partial class DeliveryOrderEditControl
    {
        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderEditControl));
            DevExpress.Utils.SerializableAppearanceObject completionMarketingSourceButtonEditButton1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject lookUpEditCustomerPhoneButtonEditButton1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.groupControlClient = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.layoutControlDeliveryData = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.buttonAdditionalInfo = new DevExpress.XtraEditors.SimpleButton();
            this.completionMarketingSource = new Brarovo.UI.Common.BrarovoCompletion();
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.barManager = new DevExpress.XtraBars.BarManager();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barItemModifers = new DevExpress.XtraBars.BarButtonItem();
            this.barItemIncreaseAmount = new DevExpress.XtraBars.BarButtonItem();
            this.barItemDescreaseAmount = new DevExpress.XtraBars.BarButtonItem();
            this.barItemDelete = new DevExpress.XtraBars.BarButtonItem();
            this.buttonBlackList = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCallToCustomer = new DevExpress.XtraEditors.SimpleButton();
            this.textRecommendedDiscount = new DevExpress.XtraEditors.TextEdit();
            this.lookUpEditCustomerPhone = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.customerPhonesBindingSource = new System.Windows.Forms.BindingSource();
            this.memoEditCustomerComment = new DevExpress.XtraEditors.MemoEdit();
            this.textEditCustomerCardNumber = new DevExpress.XtraEditors.TextEdit();
            this.memoEditDeliveryComment = new DevExpress.XtraEditors.MemoEdit();
            this.textEditName = new DevExpress.XtraEditors.TextEdit();
            this.textEditCustomerSurname = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemName = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCard = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemAdditionalInfo = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCustomerPhone = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlRecommendedDiscount = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCallToCustomer = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem33 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemSurname = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem34 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.toolTipController = new DevExpress.Utils.DefaultToolTipController();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelSubtotal = new DevExpress.XtraEditors.LabelControl();
            this.labelSumWithoutDiscount = new DevExpress.XtraEditors.LabelControl();
            this.labelDiscountType = new DevExpress.XtraEditors.LabelControl();
            this.labelDiscountSum = new DevExpress.XtraEditors.LabelControl();
            this.labelOrderSumText = new DevExpress.XtraEditors.LabelControl();
            this.labelOrderChangeSum = new DevExpress.XtraEditors.LabelControl();
            this.labelOrderChangeSumText = new DevExpress.XtraEditors.LabelControl();
            this.labelOrderSum = new DevExpress.XtraEditors.LabelControl();
            this.panelOrder = new DevExpress.XtraEditors.PanelControl();
            this.splitContainerDeliveryDataItemsPaymentHistoryPreferred = new DevExpress.XtraEditors.SplitContainerControl();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.loyaltySuggestionsGroupBox = new DevExpress.XtraEditors.GroupControl();
            this.dynamicBraratroCard5Panel = new Delivery.DeliveryEditor.PaymentItems.BraratroCard5.DynamicBraratroCard5Panel();
            this.comboListButton = new DevExpress.XtraEditors.CheckButton();
            this.groupDelivery = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.layoutControlDelivery = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.buttonAssignDeliveryTerminal = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDeliveryRegionsMap = new DevExpress.XtraEditors.SimpleButton();
            this.gridLookUpEditStreetAddress = new DevExpress.XtraEditors.GridLookUpEdit();
            this.deliveryStreetAddressesBindingSource = new System.Windows.Forms.BindingSource();
            this.gridViewStreetAddress = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colStreetAddressIndex = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStreetAddressName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStreetAddressCity = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStreetAddressBuildings = new DevExpress.XtraGrid.Columns.GridColumn();
            this.brarovoCompletionRegion = new Brarovo.UI.Common.BrarovoCompletion();
            this.textEditDeliveryLine1 = new DevExpress.XtraEditors.TextEdit();
            this.textEditDeliveryBuilding = new DevExpress.XtraEditors.TextEdit();
            this.memoEditDeliveryAddressComment = new DevExpress.XtraEditors.MemoEdit();
            this.textEditDeliveryFlat = new DevExpress.XtraEditors.TextEdit();
            this.textEditDeliveryEntrance = new DevExpress.XtraEditors.TextEdit();
            this.textEditDeliveryDoorphone = new DevExpress.XtraEditors.TextEdit();
            this.textEditDeliveryHouse = new DevExpress.XtraEditors.TextEdit();
            this.dateEditDeliveryDate = new DevExpress.XtraEditors.DateEdit();
            this.timeEditDeliveryTime = new DevExpress.XtraEditors.TimeEdit();
            this.textEditDeliveryFloor = new DevExpress.XtraEditors.TextEdit();
            this.textEditDeliveryDuration = new DevExpress.XtraEditors.TextEdit();
            this.memoEditAddressDetails = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlGroupDelivery = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemDeliveryTime = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemDeliveryDate = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemStreetAddressName = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemRegion = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemAddressAdditionalInfo = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemDoorphone = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem26 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemDeliveryDuration = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem16 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem17 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem18 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem30 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemAddressDetails = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemFlat = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemHouse = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemBuilding = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem15 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemEntrance = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem19 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemFloor = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem20 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemLine1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.groupPaymentDiscount = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.layoutControlPaymentsDiscounts = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.simpleButtonDiscounts = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDeletePaymentItem = new DevExpress.XtraEditors.SimpleButton();
            this.gridPaymentItems = new Brarovo.UI.Common.Controls.BrarovoGrid.BrarovoGrid();
            this.paymentItemRecordsBindingSource = new System.Windows.Forms.BindingSource();
            this.gridViewPaymentItems = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colPaymentType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.brarovoCompletionItemPaymentType = new Brarovo.UI.Common.RepositoryItemBrarovoCompletion();
            this.colTypeProperties = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSum = new DevExpress.XtraGrid.Columns.GridColumn();
            this.spinEditPaymentItemSum = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.buttonNoChange = new DevExpress.XtraEditors.SimpleButton();

            this.layoutControlGroupPaymentDiscount = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemNoChange = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutDeliveryPaymentItems = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemRemovePayment = new DevExpress.XtraLayout.LayoutControlItem();
            
            this.layoutControlItem47 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem49 = new DevExpress.XtraLayout.LayoutControlItem();
            this.groupControlItems = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.layoutControlOrderItems = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.buttonDeleteItem = new DevExpress.XtraEditors.SimpleButton();
            this.buttonModifers = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDecrease = new DevExpress.XtraEditors.SimpleButton();
            this.buttonIncrease = new DevExpress.XtraEditors.SimpleButton();
            this.treeListItems = new DevExpress.XtraTreeList.TreeList();
            this.colPersonName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colItemProduct = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemProductCompletion = new Brarovo.UI.Common.BrarovoRepositoryItemSearchLookUpEdit();
            this.colItemAmount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemSpinEdit = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colComment = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.memoExEditComment = new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
            this.colItemPrice = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemSum = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.itemRecordsBindingSource = new System.Windows.Forms.BindingSource();
            this.checkEditSplitBetweenPersons = new DevExpress.XtraEditors.CheckEdit();
            this.spinEditPersonsCount = new DevExpress.XtraEditors.SpinEdit();
            this.layoutControlGroupPersonsCountSplitBetweenPersons = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemPersonsCount = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemSplitBetweenPersons = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem28 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemModifiers = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemPlus = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemMinus = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemRemove = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem23 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem29 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem35 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem44 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem36 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcCustomerOpinion = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.gcCustomerOpinion = new DevExpress.XtraEditors.GroupControl();
            this.layoutControl1 = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.lblDateLatestSurveyLegend = new DevExpress.XtraEditors.LabelControl();
            this.lblDateLatestSurvey = new DevExpress.XtraEditors.LabelControl();
            this.xtraScrollableCustomerOpinion = new DevExpress.XtraEditors.XtraScrollableControl();
            this.tlpMarks = new System.Windows.Forms.TableLayoutPanel();
            this.lblOpinionComment = new DevExpress.XtraEditors.LabelControl();
            this.memoEditCustomerOpinion = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem25 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem27 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciTlpMarks = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciDateLatestSurvey = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciDateLatestSurveyLegend = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcgCustomerOpinion = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem20 = new DevExpress.XtraLayout.LayoutControlItem();
            this.lcHistoryPreferred = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.groupControlPreferred = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.panelControlPreferred = new DevExpress.XtraEditors.PanelControl();
            this.layoutControlPreferred = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.treeListPreferredDishes = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumnTitle = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumnAmount = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeListColumnSum = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.bindingSourcePreferredDishes = new System.Windows.Forms.BindingSource();
            this.buttonCopyPreferredDishes = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroupPreferred = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemCopyPreferred = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem10 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.groupControlOrdersHistory = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.DeepChildrenHierarchyGroupControl();
            this.panelControlOrdersHistory = new DevExpress.XtraEditors.PanelControl();
            this.layoutControlHistory = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.buttonOpenHistoryOrder = new DevExpress.XtraEditors.SimpleButton();
            this.treeListOrdersHistory = new DevExpress.XtraTreeList.TreeList();
            this.colItemTitle = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemAmountReadOnly = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCommentReadOnly = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemPriceHistory = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colItemSumHistory = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ordersBindingSource = new System.Windows.Forms.BindingSource();
            this.bindingSourceHistoryOrdes = new System.Windows.Forms.BindingSource();
            this.buttonCopyOrder = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroupHistory = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem32 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem12 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.lcgHistoryPreferred = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem19 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem37 = new DevExpress.XtraLayout.LayoutControlItem();
            this.panelFooter = new DevExpress.XtraEditors.PanelControl();
            this.footerLayoutControl = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.referrerButton = new DevExpress.XtraEditors.SimpleButton();
            this.couponButton = new DevExpress.XtraEditors.SimpleButton();
            this.buttonClose = new DevExpress.XtraEditors.SimpleButton();
            this.buttonSaveAndClose = new DevExpress.XtraEditors.SimpleButton();
            this.buttonHistoryVisibility = new DevExpress.XtraEditors.CheckButton();
            this.buttonCustomerOpinion = new DevExpress.XtraEditors.CheckButton();
            this.buttonDeliveryConfirmation = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancelDelivery = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem38 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem39 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem11 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem40 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem41 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem13 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem42 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlSave = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem45 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.panelHistoryOrderItemsGrid = new DevExpress.XtraEditors.PanelControl();
            this.panelHeader = new DevExpress.XtraEditors.PanelControl();
            this.panelConflict = new DevExpress.XtraEditors.PanelControl();
            this.layoutConflictControl = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.pictureConflict = new DevExpress.XtraEditors.PictureEdit();
            this.labelConflictError = new DevExpress.XtraEditors.LabelControl();
            this.buttonSwitchBetweenDraftAndOrder = new DevExpress.XtraEditors.SimpleButton();
            this.labelInstructions = new DevExpress.XtraEditors.LabelControl();
            this.buttonDeleteDraft = new DevExpress.XtraEditors.SimpleButton();
            this.layoutGroupConflict = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutItemConflictInstructions = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem18 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlHeader = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.BrarovoLayoutControl();
            this.brarovoCompletionCourier = new Brarovo.UI.Common.BrarovoCompletion();
            this.brarovoPbxControl1 = new Brarovo.UI.Common.BrarovoPbxControl();
            this.buttonDeliveryProblem = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCallToCourier = new DevExpress.XtraEditors.SimpleButton();
            this.brarovoCompletionDeliveryOperator = new Brarovo.UI.Common.BrarovoCompletion();
            this.brarovoCompletionConception = new Brarovo.UI.Common.BrarovoCompletion();
            this.labelDeliveryNumber = new DevExpress.XtraEditors.LabelControl();
            this.labelDeliveryStatus = new DevExpress.XtraEditors.LabelControl();
            this.memoEditDeliveryHistory = new DevExpress.XtraEditors.MemoEdit();
            this.lookUpEditDeliveryTerminal = new Brarovo.UI.Common.Controls.BrarovoLookUpEdit.BrarovoLookUpEditControl();
            this.availableDeliveryTerminalsBindingSource = new System.Windows.Forms.BindingSource();
            this.brarovoCompletionOrderType = new Brarovo.UI.Common.BrarovoCompletion();
            this.memoEditEsc = new DevExpress.XtraEditors.MemoEdit();
            this.layoutGroupHeader = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemStatus = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemDeliveryNumber = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemHistoryMemoEdit = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemOrderType = new DevExpress.XtraLayout.LayoutControlItem();
            this.simpleLabelItem1 = new DevExpress.XtraLayout.SimpleLabelItem();
            this.layoutControlItemDeliveryOperator = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem22 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem24 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem31 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCourier = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemEsc = new DevExpress.XtraLayout.LayoutControlItem();
            this.customerEmailsBindingSource = new System.Windows.Forms.BindingSource();
            this.layoutControlItem48 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem21 = new DevExpress.XtraLayout.LayoutControlItem();
            this.deliveryTerminalsBindingSource = new System.Windows.Forms.BindingSource();
            this.errorProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
            this.popupMenuTreeList = new DevExpress.XtraBars.PopupMenu();
            this.emptySpaceItem14 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.popupMenuCombos = new DevExpress.XtraBars.PopupMenu();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlClient)).BeginInit();
            this.groupControlClient.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlDeliveryData)).BeginInit();
            this.layoutControlDeliveryData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.completionMarketingSource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textRecommendedDiscount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditCustomerPhone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customerPhonesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditCustomerCardNumber.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditCustomerSurname.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAdditionalInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCustomerPhone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlRecommendedDiscount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCallToCustomer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem33)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSurname)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem34)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelOrder)).BeginInit();
            this.panelOrder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerDeliveryDataItemsPaymentHistoryPreferred)).BeginInit();
            this.splitContainerDeliveryDataItemsPaymentHistoryPreferred.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loyaltySuggestionsGroupBox)).BeginInit();
            this.loyaltySuggestionsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDelivery)).BeginInit();
            this.groupDelivery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlDelivery)).BeginInit();
            this.layoutControlDelivery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditStreetAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deliveryStreetAddressesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewStreetAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionRegion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryLine1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryBuilding.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryAddressComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryFlat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryEntrance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryDoorphone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryHouse.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDeliveryDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDeliveryDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEditDeliveryTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryFloor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryDuration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAddressDetails.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDelivery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStreetAddressName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRegion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAddressAdditionalInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDoorphone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem26)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem17)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem30)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAddressDetails)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFlat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemHouse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemBuilding)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEntrance)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFloor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLine1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupPaymentDiscount)).BeginInit();
            this.groupPaymentDiscount.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlPaymentsDiscounts)).BeginInit();
            this.layoutControlPaymentsDiscounts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridPaymentItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.paymentItemRecordsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPaymentItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionItemPaymentType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditPaymentItemSum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPaymentDiscount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemNoChange)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutDeliveryPaymentItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRemovePayment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem47)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem49)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlItems)).BeginInit();
            this.groupControlItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlOrderItems)).BeginInit();
            this.layoutControlOrderItems.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductCompletion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemSpinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoExEditComment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRecordsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditSplitBetweenPersons.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditPersonsCount.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPersonsCountSplitBetweenPersons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPersonsCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSplitBetweenPersons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem28)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemModifiers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPlus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMinus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRemove)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem29)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem35)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem44)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem36)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCustomerOpinion)).BeginInit();
            this.lcCustomerOpinion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gcCustomerOpinion)).BeginInit();
            this.gcCustomerOpinion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            this.xtraScrollableCustomerOpinion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerOpinion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem25)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem27)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTlpMarks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDateLatestSurvey)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDateLatestSurveyLegend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgCustomerOpinion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcHistoryPreferred)).BeginInit();
            this.lcHistoryPreferred.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlPreferred)).BeginInit();
            this.groupControlPreferred.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlPreferred)).BeginInit();
            this.panelControlPreferred.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlPreferred)).BeginInit();
            this.layoutControlPreferred.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListPreferredDishes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePreferredDishes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPreferred)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCopyPreferred)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlOrdersHistory)).BeginInit();
            this.groupControlOrdersHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlOrdersHistory)).BeginInit();
            this.panelControlOrdersHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHistory)).BeginInit();
            this.layoutControlHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeListOrdersHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ordersBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceHistoryOrdes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem32)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgHistoryPreferred)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem37)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).BeginInit();
            this.panelFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.footerLayoutControl)).BeginInit();
            this.footerLayoutControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem38)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem39)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem40)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem41)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem42)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem45)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHistoryOrderItemsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).BeginInit();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelConflict)).BeginInit();
            this.panelConflict.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutConflictControl)).BeginInit();
            this.layoutConflictControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureConflict.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupConflict)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConflictInstructions)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeader)).BeginInit();
            this.layoutControlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionCourier.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionDeliveryOperator.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionConception.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryHistory.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditDeliveryTerminal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableDeliveryTerminalsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionOrderType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditEsc.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemHistoryMemoEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemOrderType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryOperator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem31)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCourier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEsc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customerEmailsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem48)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deliveryTerminalsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombos)).BeginInit();
            this.SuspendLayout();

            // 
            // groupControlClient
            // 
            this.groupControlClient.Controls.Add(this.layoutControlDeliveryData);
            resources.ApplyResources(this.groupControlClient, "groupControlClient");
            this.groupControlClient.Name = "groupControlClient";
            this.groupControlClient.ToolTipController = this.toolTipController.DefaultController;
            // 
            // layoutControlDeliveryData
            // 
            this.layoutControlDeliveryData.AllowCustomization = false;
            this.layoutControlDeliveryData.Controls.Add(this.buttonAdditionalInfo);
            this.layoutControlDeliveryData.Controls.Add(this.completionMarketingSource);
            this.layoutControlDeliveryData.Controls.Add(this.buttonBlackList);
            this.layoutControlDeliveryData.Controls.Add(this.buttonCallToCustomer);
            this.layoutControlDeliveryData.Controls.Add(this.textRecommendedDiscount);
            this.layoutControlDeliveryData.Controls.Add(this.lookUpEditCustomerPhone);
            this.layoutControlDeliveryData.Controls.Add(this.memoEditCustomerComment);
            this.layoutControlDeliveryData.Controls.Add(this.textEditCustomerCardNumber);
            this.layoutControlDeliveryData.Controls.Add(this.memoEditDeliveryComment);
            this.layoutControlDeliveryData.Controls.Add(this.textEditName);
            this.layoutControlDeliveryData.Controls.Add(this.textEditCustomerSurname);
            resources.ApplyResources(this.layoutControlDeliveryData, "layoutControlDeliveryData");
            this.layoutControlDeliveryData.Name = "layoutControlDeliveryData";
            this.layoutControlDeliveryData.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(796, 343, 513, 673);
            this.layoutControlDeliveryData.Root = this.layoutControlGroup1;
            // 
            // buttonAdditionalInfo
            // 
            resources.ApplyResources(this.buttonAdditionalInfo, "buttonAdditionalInfo");
            this.buttonAdditionalInfo.Name = "buttonAdditionalInfo";
            this.buttonAdditionalInfo.StyleController = this.layoutControlDeliveryData;
            // 
            // completionMarketingSource
            // 
            this.completionMarketingSource.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "MarketingSource", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.completionMarketingSource.EnterMoveNextControl = true;
            resources.ApplyResources(this.completionMarketingSource, "completionMarketingSource");
            this.completionMarketingSource.MenuManager = this.barManager;
            this.completionMarketingSource.Name = "completionMarketingSource";
            this.completionMarketingSource.Properties.AddIfNotExists = false;
            this.completionMarketingSource.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.completionMarketingSource.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("completionMarketingSource.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("completionMarketingSource.Properties.Buttons1"))), resources.GetString("completionMarketingSource.Properties.Buttons2"), ((int)(resources.GetObject("completionMarketingSource.Properties.Buttons3"))), ((bool)(resources.GetObject("completionMarketingSource.Properties.Buttons4"))), ((bool)(resources.GetObject("completionMarketingSource.Properties.Buttons5"))), ((bool)(resources.GetObject("completionMarketingSource.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("completionMarketingSource.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("completionMarketingSource.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), completionMarketingSourceButtonEditButton1, resources.GetString("completionMarketingSource.Properties.Buttons9"), resources.GetObject("completionMarketingSource.Properties.Buttons10"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("completionMarketingSource.Properties.Buttons11"))), ((bool)(resources.GetObject("completionMarketingSource.Properties.Buttons12"))))});
            this.completionMarketingSource.Properties.CurrentObject = null;
            this.completionMarketingSource.Properties.DataModel = null;
            this.completionMarketingSource.Properties.DropDownRows = 13;
            this.completionMarketingSource.Properties.ExactNameDeletedITemsShow = true;
            this.completionMarketingSource.Properties.FirstColumnWidth = 20;
            this.completionMarketingSource.Properties.HotTrackItems = false;
            this.completionMarketingSource.Properties.ImmediatePopup = true;
            this.completionMarketingSource.Properties.NullText = resources.GetString("completionMarketingSource.Properties.NullText");
            this.completionMarketingSource.Properties.ShowAddButton = true;
            this.completionMarketingSource.Properties.ShowEditButton = true;
            this.completionMarketingSource.Properties.ShowFooter = false;
            this.completionMarketingSource.Properties.ShowHeader = false;
            this.completionMarketingSource.Properties.ShowPopupShadow = false;
            this.completionMarketingSource.Properties.SortData = true;
            this.completionMarketingSource.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.completionMarketingSource.Properties.ValidateOnEnterKey = true;
            this.completionMarketingSource.StyleController = this.layoutControlDeliveryData;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(DeliveryOrderEditRecord);
            // 
            // barManager
            // 
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barItemModifers,
            this.barItemIncreaseAmount,
            this.barItemDescreaseAmount,
            this.barItemDelete});
            this.barManager.MaxItemId = 6;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager;
            // 
            // barItemModifers
            // 
            resources.ApplyResources(this.barItemModifers, "barItemModifers");
            this.barItemModifers.Id = 1;
            this.barItemModifers.Name = "barItemModifers";
            // 
            // barItemIncreaseAmount
            // 
            resources.ApplyResources(this.barItemIncreaseAmount, "barItemIncreaseAmount");
            this.barItemIncreaseAmount.Id = 3;
            this.barItemIncreaseAmount.Name = "barItemIncreaseAmount";
            // 
            // barItemDescreaseAmount
            // 
            resources.ApplyResources(this.barItemDescreaseAmount, "barItemDescreaseAmount");
            this.barItemDescreaseAmount.Id = 4;
            this.barItemDescreaseAmount.Name = "barItemDescreaseAmount";
            // 
            // barItemDelete
            // 
            resources.ApplyResources(this.barItemDelete, "barItemDelete");
            this.barItemDelete.Id = 5;
            this.barItemDelete.Name = "barItemDelete";
            // 
            // buttonBlackList
            // 
            resources.ApplyResources(this.buttonBlackList, "buttonBlackList");
            this.buttonBlackList.Name = "buttonBlackList";
            this.buttonBlackList.StyleController = this.layoutControlDeliveryData;
            // 
            // buttonCallToCustomer
            // 
            resources.ApplyResources(this.buttonCallToCustomer, "buttonCallToCustomer");
            this.buttonCallToCustomer.Name = "buttonCallToCustomer";
            this.buttonCallToCustomer.StyleController = this.layoutControlDeliveryData;
            // 
            // textRecommendedDiscount
            // 
            this.textRecommendedDiscount.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "RecommendedDiscountText", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.textRecommendedDiscount, "textRecommendedDiscount");
            this.textRecommendedDiscount.Name = "textRecommendedDiscount";
            this.textRecommendedDiscount.Properties.ReadOnly = true;
            this.textRecommendedDiscount.StyleController = this.layoutControlDeliveryData;
            this.textRecommendedDiscount.TabStop = false;
            // 
            // lookUpEditCustomerPhone
            // 
            this.lookUpEditCustomerPhone.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "CustomerPhone", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            resources.ApplyResources(this.lookUpEditCustomerPhone, "lookUpEditCustomerPhone");
            this.lookUpEditCustomerPhone.Name = "lookUpEditCustomerPhone";
            this.lookUpEditCustomerPhone.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons"))), resources.GetString("lookUpEditCustomerPhone.Properties.Buttons1"), ((int)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons2"))), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons3"))), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons4"))), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), lookUpEditCustomerPhoneButtonEditButton1, resources.GetString("lookUpEditCustomerPhone.Properties.Buttons8"), resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons10"))), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Buttons11"))))});
            this.lookUpEditCustomerPhone.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("lookUpEditCustomerPhone.Properties.Columns"), resources.GetString("lookUpEditCustomerPhone.Properties.Columns1"), ((int)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns2"))), ((DevExpress.Utils.FormatType)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns3"))), resources.GetString("lookUpEditCustomerPhone.Properties.Columns4"), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns5"))), ((DevExpress.Utils.HorzAlignment)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns6")))),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(resources.GetString("lookUpEditCustomerPhone.Properties.Columns7"), resources.GetString("lookUpEditCustomerPhone.Properties.Columns8"), ((int)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns9"))), ((DevExpress.Utils.FormatType)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns10"))), resources.GetString("lookUpEditCustomerPhone.Properties.Columns11"), ((bool)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns12"))), ((DevExpress.Utils.HorzAlignment)(resources.GetObject("lookUpEditCustomerPhone.Properties.Columns13"))))});
            this.lookUpEditCustomerPhone.Properties.DataModel = null;
            this.lookUpEditCustomerPhone.Properties.DataSource = this.customerPhonesBindingSource;
            this.lookUpEditCustomerPhone.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.lookUpEditCustomerPhone.Properties.DisplayMember = "PhoneNumber";
            this.lookUpEditCustomerPhone.Properties.NullText = resources.GetString("lookUpEditCustomerPhone.Properties.NullText");
            this.lookUpEditCustomerPhone.Properties.ReadOnly = false;
            InitializeComponentPart2();
            InitializeComponentPart3();
            InitializeComponentPart4();
            InitializeComponentPart5();
            InitializeComponentPart6();
        }

        #endregion
    }
}
