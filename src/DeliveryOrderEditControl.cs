/*
 * Shows one delivery order record on a designer-built editor and passes the operator's edits to a
 * DeliveryEditController. InitializeView is the entry point for each record, a pooled control
 * included. It detaches the handlers, stores the record and the terminal workload, builds new
 * completion models, binds the record and its lists, resets the history and opinion panels, sets
 * the command states and attaches the handlers again. Most handlers call the controller and then
 * refresh the items tree or the commands; EditDelivery_PropertyChanged reacts the same way to
 * changes made on the record itself. SubscribeToEvents, UnsubscribeFromEvents and Dispose share
 * the eventsSubscribed flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Brarovo.Common.Licensing;
using Brarovo.Common.src.FormatProviders;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.CustomerOpinion;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.History;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.OrderRecords;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5;
using Brarovo.UI;
using Brarovo.UI.Common;
using Brarovo.UI.Common.Controls.BrarovoGrid;
using Brarovo.UI.Common.Controls.BrarovoLookUpEdit;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Pbx;

namespace Brarovo.Plugin.Delivery
{
    internal partial class DeliveryOrderEditControl : XtraUserControl, ICheckForClose, IAddRemoveEventHandlers
    {
        /// <summary>
        /// Receives the edits, commands and saves of the order. Handlers call it with editDelivery
        /// and then refresh the view from the record it changed.
        /// </summary>
        private readonly DeliveryEditController controller;
        private readonly DeliveryOrderTabManager deliveryOrderTabManager;
        /// <summary>
        /// Read once per control, when it is built. SetEditorsLimitations uses it to allow 100
        /// characters in the flat field instead of 10.
        /// </summary>
        private readonly bool useUaeAddressingSystem = RegionalFeatureId.UAE_ADDRESSING_SYSTEM.IsFeatureAllowed();

        /// <summary>
        /// The record on the editors. It is null until the first InitializeView and is replaced by
        /// each later call. PropertyChanged handlers are attached to this object, so it is swapped
        /// only while the handlers are detached.
        /// </summary>
        private DeliveryOrderEditRecord editDelivery;
        public DeliveryOrderEditRecord EditDelivery => editDelivery;

        /// <summary>
        /// Terminal workload handed to the courier completion model. It survives InitializeView
        /// calls that pass null, so a record reloaded after a conflict keeps the last workload.
        /// Before any workload arrives it is an empty dictionary.
        /// </summary>
        private IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> deliveryTerminalsWorkload;

        /// <summary>
        /// True while the handlers are attached. SubscribeToEvents and UnsubscribeFromEvents both
        /// check it first. A second subscribe therefore does not attach a handler twice, which
        /// would run it twice per event, and a second unsubscribe does not detach handlers that are
        /// not attached.
        /// </summary>
        private bool eventsSubscribed;
        private BaseLayoutSaveHelper treeListItemsLayoutSaveHelper;

        /// <summary>
        /// Customer history and preferred dishes. InitializeView sets both to null for each record,
        /// and while they are null BindHistory leaves the history lists without data members.
        /// </summary>
        private HistoryOrdersModel historyOrdersModel;
        private PreferredDishesModel preferredDishesModel;
        /// <summary>
        /// Built again for each record in InitializeLookUps. It supplies the dish list of the items
        /// tree and sets up the dish cell editor.
        /// </summary>
        private DeliveryProductCompletionModel deliveryProductCompletionModel;
        /// <summary>
        /// Designer sizes of the conflict panel and of its layout, taken in the constructor.
        /// ShowConflictPanel puts them back each time the panel is shown.
        /// </summary>
        private readonly Size panelConflictSize;
        private readonly Size panelLayoutConflictSize;

        /// <summary>
        /// Which of the history and opinion panels is open. InitializeView starts each record at
        /// None, with both toggle buttons unchecked.
        /// </summary>
        private HistoryOpinionState historyOpinionState;
        /// <summary>
        /// Guards the once-per-control setup in InitializeView, which sets the editor limits and
        /// the layout file path.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Reset to false for each record, so the history of the new customer is loaded on first
        /// display instead of reusing the previous one.
        /// </summary>
        private bool isHistoryLoaded;

        /// <summary>
        /// File in the temp folder where the dish search popup keeps its grid layout between
        /// openings. Every control of this class builds the same path, so all of them share one
        /// layout.
        /// </summary>
        private string layoutPath;

        /// <summary>
        /// Designer container of the non-visual components. Dispose disposes it when disposing is
        /// true.
        /// </summary>
        private IContainer components;
        private PanelControl panelHeader;
        private PanelControl panelFooter;
        private PanelControl panelOrder;
        private DeepChildrenHierarchyGroupControl groupControlClient;
        private DeepChildrenHierarchyGroupControl groupDelivery;
        private BrarovoLayoutControl layoutControlDeliveryData;
        private LayoutControlGroup layoutControlGroup1;
        private TextEdit textEditCustomerCardNumber;
        private TextEdit textEditName;
        private TextEdit textEditCustomerSurname;
        private LayoutControlItem layoutControlItemName;
        private LayoutControlItem layoutControlItemSurname;
        private LayoutControlItem layoutControlItemCard;
        private MemoEdit memoEditCustomerComment;
        private BrarovoLayoutControl layoutControlDelivery;
        private LayoutControlGroup layoutControlGroupDelivery;
        private TimeEdit timeEditDeliveryTime;
        private LayoutControlItem layoutControlItemDeliveryTime;
        private DateEdit dateEditDeliveryDate;
        private LayoutControlItem layoutControlItemDeliveryDate;
        private MemoEdit memoEditDeliveryComment;
        private MemoEdit memoEditDeliveryAddressComment;
        private TextEdit textEditDeliveryFlat;
        private TextEdit textEditDeliveryHouse;
        private TextEdit textEditDeliveryEntrance;
        private TextEdit textEditDeliveryDoorphone;
        private LayoutControlItem layoutControlItemHouse;
        private LayoutControlItem layoutControlItemFlat;
        private LayoutControlItem layoutControlItemEntrance;
        private LayoutControlItem layoutControlItemDoorphone;
        private LayoutControlItem layoutControlItemAddressAdditionalInfo;
        private TextEdit textEditDeliveryLine1;
        private TextEdit textEditDeliveryBuilding;
        private LayoutControlItem layoutControlItemBuilding;
        private BindingSource bindingSource;
        private BrarovoLayoutControl layoutControlHeader;
        private LayoutControlGroup layoutGroupHeader;
        private SimpleButton buttonSaveAndClose;
        private SimpleButton buttonClose;
        private BrarovoLookUpEditControl lookUpEditCustomerPhone;
        private LayoutControlItem layoutControlItemCustomerPhone;
        private BindingSource customerPhonesBindingSource;
        private BindingSource customerEmailsBindingSource;
        private BindingSource deliveryStreetAddressesBindingSource;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider;
        private BrarovoCompletion brarovoCompletionRegion;
        private LayoutControlItem layoutControlItemRegion;
        private DeepChildrenHierarchyGroupControl groupControlItems;
        private SimpleButton buttonModifers;
        private SimpleButton buttonDeleteItem;
        private SimpleButton buttonIncrease;
        private SimpleButton buttonDecrease;
        private LayoutControlItem layoutControlItem21;
        private PanelControl panelHistoryOrderItemsGrid;
        private DeepChildrenHierarchyGroupControl groupPaymentDiscount;
        private BrarovoLayoutControl layoutControlPaymentsDiscounts;
        private LayoutControlGroup layoutControlGroupPaymentDiscount;
        private LabelControl labelSubtotal;
        private SimpleButton buttonNoChange;
        private LayoutControlItem layoutControlItemNoChange;
        private BindingSource deliveryTerminalsBindingSource;
        private BindingSource itemRecordsBindingSource;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlTop;
        private PopupMenu popupMenuTreeList;
        private BarManager barManager;
        private BarButtonItem barItemModifers;
        private BarButtonItem barItemIncreaseAmount;
        private BarButtonItem barItemDescreaseAmount;
        private BarButtonItem barItemDelete;
        private SimpleButton buttonDeleteDraft;
        private SimpleButton buttonSwitchBetweenDraftAndOrder;
        private LabelControl labelConflictError;
        private LabelControl labelInstructions;
        private BrarovoLayoutControl layoutConflictControl;
        private LayoutControlGroup layoutGroupConflict;
        private LayoutControlItem layoutControlItem12;
        private LayoutControlItem layoutControlItem9;
        private LayoutControlItem layoutItemConflictInstructions;
        private LayoutControlItem layoutControlItem11;
        private SimpleButton buttonCancelDelivery;
        private DefaultToolTipController toolTipController;
        private EmptySpaceItem emptySpaceItem4;
        private LabelControl labelDiscountSum;
        private LabelControl labelSumWithoutDiscount;
        private LabelControl labelOrderSum;
        private LabelControl labelDiscountType;
        private LabelControl labelOrderSumText;
        private PictureEdit pictureConflict;
        private LayoutControlItem layoutControlItem18;
        private PanelControl panelConflict;
        private BrarovoGrid gridPaymentItems;
        private GridView gridViewPaymentItems;
        private LayoutControlItem layoutDeliveryPaymentItems;
        private BindingSource paymentItemRecordsBindingSource;
        private GridColumn colPaymentType;
        private GridColumn colSum;
        private RepositoryItemBrarovoCompletion brarovoCompletionItemPaymentType;
        private RepositoryItemSpinEdit spinEditPaymentItemSum;
        private SimpleButton buttonDeletePaymentItem;
        private LayoutControlItem layoutControlItemRemovePayment;
        private GridColumn colTypeProperties;
        private TextEdit textRecommendedDiscount;
        private LayoutControlItem layoutControlRecommendedDiscount;
        private BrarovoLookUpEditControl lookUpEditDeliveryTerminal;
        private LayoutControlItem layoutControlItem22;
        private MemoEdit memoEditDeliveryHistory;
        private LayoutControlItem layoutControlItemHistoryMemoEdit;
        private LabelControl labelDeliveryStatus;
        private LayoutControlItem layoutControlItemStatus;
        private LabelControl labelDeliveryNumber;
        private LayoutControlItem layoutControlItemDeliveryNumber;
        private BrarovoCompletion brarovoCompletionConception;
        private LayoutControlItem layoutControlItem2;
        private BindingSource availableDeliveryTerminalsBindingSource;
        private SplitContainerControl splitContainerDeliveryDataItemsPaymentHistoryPreferred;
        private BrarovoCompletion brarovoCompletionDeliveryOperator;
        private LayoutControlItem layoutControlItemDeliveryOperator;
        private BindingSource bindingSourceHistoryOrdes;
        private BindingSource ordersBindingSource;
        private CheckButton buttonHistoryVisibility;
        private BindingSource bindingSourcePreferredDishes;
        private BindingSource citiesBindingSource;
        private GridLookUpEdit gridLookUpEditLine1Address;
        private GridLookUpEdit gridLookUpEditStreetAddress;
        private GridView gridViewStreetAddress;
        private GridColumn colStreetAddressName;
        private LayoutControlItem layoutControlItemLine1;
        private LayoutControlItem layoutControlItemLine2;
        private LayoutControlItem layoutControlItemPostcode;
        private LayoutControlItem layoutControlItemStreetAddressName;
        private GridColumn colStreetAddressCity;
        private LayoutControlItem layoutControlItemFloor;
        private LayoutControlItem layoutControlItemOrderType;
        private LayoutControlItem layoutControlItemAdditionalInfo;
        private SimpleButton buttonDeliveryConfirmation;
        private CheckEdit checkEditSplitBetweenPersons;
        private SpinEdit spinEditPersonsCount;
        private SimpleButton buttonCallToCustomer;
        private LayoutControlItem layoutControlItemCallToCustomer;
        private SimpleButton buttonDeliveryRegionsMap;
        private LayoutControlItem layoutControlItem30;
        private SimpleButton buttonCallToCourier;
        private LayoutControlItem layoutControlItem31;
        private LayoutControlItem layoutControlItem33;
        private SimpleButton buttonBlackList;
        private LayoutControlItem layoutControlItem34;
        private SimpleButton buttonDeliveryProblem;
        private LayoutControlItem layoutControlItem24;
        private TreeList treeListItems;
        private TreeListColumn colPersonName;
        private TreeListColumn colItemProduct;
        private TreeListColumn colItemAmount;
        private TreeListColumn colComment;
        private TreeListColumn colItemPrice;
        private TreeListColumn colItemSum;
        /// <summary>
        /// Repository item behind the dish cell of treeListItems. Its events come from the cell
        /// editors the tree creates from it, and its popup view layout is saved to and restored
        /// from layoutPath.
        /// </summary>
        private BrarovoRepositoryItemSearchLookUpEdit itemProductCompletion;
        private RepositoryItemSpinEdit itemSpinEdit;
        private RepositoryItemMemoExEdit memoExEditComment;
        private RepositoryItemTextEdit itemTextEdit;
        private BrarovoLayoutControl layoutControlOrderItems;
        private LayoutControlGroup layoutControlGroupPersonsCountSplitBetweenPersons;
        private LayoutControlItem layoutControlItemPersonsCount;
        private LayoutControlItem layoutControlItemSplitBetweenPersons;
        private EmptySpaceItem emptySpaceItem1;
        private EmptySpaceItem emptySpaceItem3;
        private EmptySpaceItem emptySpaceItem6;
        private SimpleButton buttonAssignDeliveryTerminal;
        private LayoutControlItem layoutControlItem26;
        private LayoutControlItem layoutControlItem28;
        private LayoutControlItem layoutControlItemModifiers;
        private LayoutControlItem layoutControlItemPlus;
        private LayoutControlItem layoutControlItemMinus;
        private LayoutControlItem layoutControlItemRemove;
        private SimpleLabelItem simpleLabelItem1;
        private BrarovoPbxControl brarovoPbxControl1;
        private LayoutControlItem layoutControlItem5;
        private BrarovoCompletion brarovoCompletionOrderType;
        private BrarovoCompletion completionMarketingSource;
        private LayoutControlItem layoutControlItem6;
        private LabelControl labelOrderChangeSum;
        private LabelControl labelOrderChangeSumText;
        private TextEdit textEditDeliveryFloor;
        private BrarovoLayoutControl lcHistoryPreferred;
        private DeepChildrenHierarchyGroupControl groupControlPreferred;
        private PanelControl panelControlPreferred;
        private BrarovoLayoutControl layoutControlPreferred;
        private TreeList treeListPreferredDishes;
        private TreeListColumn treeListColumnTitle;
        private TreeListColumn treeListColumnAmount;
        private TreeListColumn treeListColumnSum;
        private SimpleButton buttonCopyPreferredDishes;
        private LayoutControlGroup layoutControlGroupPreferred;
        private LayoutControlItem layoutControlItemCopyPreferred;
        private LayoutControlItem layoutControlItem4;
        private EmptySpaceItem emptySpaceItem9;
        private EmptySpaceItem emptySpaceItem10;
        private DeepChildrenHierarchyGroupControl groupControlOrdersHistory;
        private PanelControl panelControlOrdersHistory;
        private BrarovoLayoutControl layoutControlHistory;
        private TreeList treeListOrdersHistory;
        private TreeListColumn colItemTitle;
        private TreeListColumn colItemAmountReadOnly;
        private TreeListColumn colCommentReadOnly;
        private TreeListColumn colItemPriceHistory;
        private TreeListColumn colItemSumHistory;
        private SimpleButton buttonCopyOrder;
        private LayoutControlGroup layoutControlGroupHistory;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem3;
        private EmptySpaceItem emptySpaceItem7;
        private EmptySpaceItem emptySpaceItem8;
        private LayoutControlGroup lcgHistoryPreferred;
        private BrarovoLayoutControl lcCustomerOpinion;
        private GroupControl gcCustomerOpinion;
        private LayoutControlGroup lcgCustomerOpinion;
        private LayoutControlItem layoutControlItem20;
        private MemoEdit memoEditCustomerOpinion;
        private BrarovoLayoutControl layoutControl1;
        private LabelControl lblOpinionComment;
        private LayoutControlGroup layoutControlGroup2;
        private LayoutControlItem layoutControlItem25;
        private LayoutControlItem layoutControlItem27;
        private XtraScrollableControl xtraScrollableCustomerOpinion;
        private TableLayoutPanel tlpMarks;
        private LayoutControlItem lciTlpMarks;
        private CheckButton buttonCustomerOpinion;
        private LabelControl lblDateLatestSurvey;
        private LayoutControlItem lciDateLatestSurvey;
        private LabelControl lblDateLatestSurveyLegend;
        private LayoutControlItem lciDateLatestSurveyLegend;
        private SimpleButton buttonOpenHistoryOrder;
        private LayoutControlItem layoutControlItem32;
        private EmptySpaceItem emptySpaceItem12;
        private LayoutControl layoutControl2;
        private LayoutControlGroup layoutControlGroup3;
        private TextEdit textEditDeliveryDuration;
        private LayoutControlItem layoutControlItemDeliveryDuration;
        private LayoutControlItem layoutControlItem23;
        private LayoutControlItem layoutControlItem29;
        private LayoutControlItem layoutControlItem36;
        private LayoutControlItem layoutControlItem35;
        private LayoutControlItem layoutControlItem19;
        private LayoutControlItem layoutControlItem37;
        private BrarovoLayoutControl footerLayoutControl;
        private LayoutControlGroup layoutControlGroup4;
        private LayoutControlItem layoutControlItem38;
        private LayoutControlItem layoutControlItem39;
        private EmptySpaceItem emptySpaceItem11;
        private LayoutControlItem layoutControlItem40;
        private LayoutControlItem layoutControlItem41;
        private EmptySpaceItem emptySpaceItem13;
        private LayoutControlItem layoutControlItem42;
        private LayoutControlItem layoutControlSave;
        private EmptySpaceItem emptySpaceItem15;
        private EmptySpaceItem emptySpaceItem16;
        private EmptySpaceItem emptySpaceItem14;
        private EmptySpaceItem emptySpaceItem17;
        private EmptySpaceItem emptySpaceItem18;
        private EmptySpaceItem emptySpaceItem19;
        private EmptySpaceItem emptySpaceItem20;
        private GroupControl loyaltySuggestionsGroupBox;
        private LayoutControlItem layoutControlItem44;
        private DynamicBraratroCard5Panel dynamicBraratroCard5Panel;
        private SimpleButton couponButton;
        private LayoutControlItem layoutControlItem45;
        private PopupMenu popupMenuCombos;
        private CheckButton comboListButton;
        private TableLayoutPanel tableLayoutPanel1;
        private SimpleButton buttonAdditionalInfo;
        private LayoutControlItem layoutControlItem47;
        private LayoutControlItem layoutControlItem48;
        private GridColumn colStreetAddressIndex;
        private GridColumn colStreetAddressBuildings;
        private SimpleButton simpleButtonDiscounts;
        private LayoutControlItem layoutControlItem7;
        private LayoutControlItem layoutControlItem49;
        private BrarovoCompletion brarovoCompletionCourier;
        private LayoutControlItem layoutControlItemCourier;
        private SimpleButton referrerButton;
        private LayoutControlItem layoutControlItem8;
        private LayoutControlItem layoutControlItemAddressDetails;
        private MemoEdit memoEditEsc;
        private LayoutControlItem layoutControlItemEsc;
        private MemoEdit memoEditAddressDetails;

        public DeliveryOrderEditControl(DeliveryEditController controller, DeliveryOrderTabManager deliveryOrderTabManager)
        {
            InitializeComponent();
            this.controller = controller;
            this.deliveryOrderTabManager = deliveryOrderTabManager;
            // Taken right after InitializeComponent, before any record or conflict changes the
            // layout, so these are the designer's sizes. InitializeComponent has to run first
            // because these controls exist only after it.
            panelConflictSize = panelConflict.Size;
            panelLayoutConflictSize = layoutConflictControl.Size;

            // Display format only: the phone look-up shows its numbers through the international
            // phone format provider.
            lookUpEditCustomerPhone.Properties.DisplayFormat.Format = PhoneToInternationalFormatProvider.Instance;
        }

        /// <summary>
        /// Runs when the dish search popup closes. The popup's grid layout, as the operator left
        /// it, is written to layoutPath, so the next popup in this or any other editor control
        /// opens the same way.
        /// </summary>
        private void ItemProductCompletionOnCloseUp(object sender, CloseUpEventArgs e)
        {
            var editor = (SearchLookUpEdit)sender;
            GridView view = editor.Properties.View;
            // The file is overwritten on every close.
            view.SaveLayoutToXml(layoutPath);
        }

        /// <summary>
        /// Runs as the dish search popup opens. Until the first close has written the file nothing
        /// is restored, so the first popup shows the designer layout.
        /// </summary>
        private void ItemProductCompletionOnPopup(object sender, EventArgs e)
        {
            var editor = (SearchLookUpEdit)sender;
            GridView view = editor.Properties.View;

            if (File.Exists(layoutPath))
            {
                view.RestoreLayoutFromXml(layoutPath);
                // The view's search text is emptied after the restore, so the popup always starts
                // unfiltered.
                view.FindFilterText = string.Empty;
            }
        }

        /// <summary>
        /// Handlers are detached before the completion models are disposed, so no control event
        /// calls into a disposed model during teardown. UnsubscribeFromEvents returns at once when
        /// nothing is attached, so Dispose after RemoveEventHandlers does no extra work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeFromEvents();
                ClearCompletionsModels();
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // This step runs whether or not disposing is true.
            if (treeListItemsLayoutSaveHelper != null)
            {
                treeListItemsLayoutSaveHelper.UnsubscribeTreeList();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the lookup models behind the completion editors. For the standalone editors
        /// their Properties object is disposed. The repository items, itemProductCompletion and
        /// brarovoCompletionItemPaymentType, are disposed directly because they are editor properties
        /// themselves.
        /// </summary>
        private void ClearCompletionsModels()
        {
            brarovoCompletionRegion.Properties.Dispose();
            brarovoCompletionConception.Properties.Dispose();
            brarovoCompletionCourier.Properties.Dispose();
            itemProductCompletion.Dispose();
            brarovoCompletionItemPaymentType.Dispose();
            brarovoCompletionOrderType.Properties.Dispose();
            completionMarketingSource.Properties.Dispose();
        }

        /// <summary>
        /// Runs once per control, from InitializeView. Text limits are in characters. The persons
        /// count runs from a record-dependent minimum up to 50. For example, with the UAE
        /// addressing feature the flat field takes 100 characters; otherwise it takes 10, like
        /// house, entrance, floor and doorphone.
        /// </summary>
        private void SetEditorsLimitations()
        {
            lookUpEditCustomerPhone.Properties.MaxLength = 15;
            memoEditCustomerComment.Properties.MaxLength = 500;
            textEditCustomerCardNumber.Properties.MaxLength = 60;
            textEditName.Properties.MaxLength = 60;
            textEditCustomerSurname.Properties.MaxLength = 60;
            textEditDeliveryLine1.Properties.MaxLength = 500;
            textEditDeliveryBuilding.Properties.MaxLength = 10;
            memoEditDeliveryComment.Properties.MaxLength = 500;
            memoExEditComment.MaxLength = 255;
            memoEditDeliveryAddressComment.Properties.MaxLength = 500;
            memoEditCustomerOpinion.Properties.MaxLength = CommonConstants.MaxCustomerOpinionLength;
            textEditDeliveryFlat.Properties.MaxLength = useUaeAddressingSystem ? 100 : 10;
            textEditDeliveryEntrance.Properties.MaxLength = 10;
            textEditDeliveryFloor.Properties.MaxLength = 10;
            textEditDeliveryDoorphone.Properties.MaxLength = 10;
            textEditDeliveryHouse.Properties.MaxLength = 10;
            memoEditAddressDetails.Properties.MaxLength = 500;
            itemTextEdit.MaxLength = CommonConstants.MaxGuestNameLength;
            spinEditPersonsCount.Properties.MaxValue = 50;
            // The minimum comes from the record; see SetSpinEditPersonsCountMinValue.
            SetSpinEditPersonsCountMinValue();
        }
            #region View: the record on the editors, their events and state

        /// <summary>Runs UpdatePbxUI on the UI thread (see PbxManagerChanged).</summary>
        private delegate void UpdatePbxUICallback();

        /// <summary>The payment row focused in the payments grid.</summary>
        private DeliveryPaymentItemRecord FocusedPaymentItem => gridViewPaymentItems.GetFocusedRow<DeliveryPaymentItemRecord>();

        /// <summary>
        /// Shows <paramref name="record"/> on the editors: binds it to the designer's binding
        /// source, fills the look-ups (dishes, regions, conceptions, operators, couriers, order
        /// types, marketing sources, payment types) from the host's data and the record, puts the
        /// panels and buttons in the record's state and subscribes the events. A pooled control is
        /// shown again through this call. A null <paramref name="activeTerminalsWorkload"/> (the
        /// order reloaded after a conflict) keeps the workload already shown.
        /// </summary>
        public void InitializeView(DeliveryOrderEditRecord record, IDictionary<DeliveryTerminal, DeliveryTerminalWorkload> activeTerminalsWorkload)
        {
            // Checked before anything changes, so a null call leaves the previous record on the
            // editors with its handlers still attached.
            if (record == null)
                throw new ArgumentNullException(nameof(record));

            // Handlers come off first. The previous record's PropertyChanged handler has to leave
            // that record before editDelivery points at the new one. The look-up and binding
            // changes below must also not reach the controller as operator edits.
            UnsubscribeFromEvents();
            editDelivery = record;
            // For example, the first call with null gives an empty dictionary. A later call with a
            // workload stores it, and a following call with null, as on a reload after a conflict,
            // keeps that workload.
            deliveryTerminalsWorkload = activeTerminalsWorkload ?? deliveryTerminalsWorkload ?? new Dictionary<DeliveryTerminal, DeliveryTerminalWorkload>();

            // The limits and the layout path are set up once per control, so a pooled control
            // shown again skips them.
            if (!initialized)
            {
                SetEditorsLimitations();
                layoutPath = Path.Combine(Path.GetTempPath(), "Brarovo.Plugin.Delivery.ProductSearchLayout.xml");
                initialized = true;
            }

            // The look-ups are built after editDelivery and the workload are stored, because the
            // dish and courier models take both. They are built before the record is bound.
            InitializeLookUps();
            // The record's lists hang on chained binding sources. Naming them here lets
            // SetDataSource clear their DataMembers before the data source changes and set them
            // again after it.
            SetDataSource(bindingSource, record,
                (itemRecordsBindingSource, "ItemRecords"),
                (paymentItemRecordsBindingSource, "PaymentItemRecords"),
                (customerPhonesBindingSource, "CustomerPhones"),
                (customerEmailsBindingSource, "CustomerEmails"),
                (deliveryStreetAddressesBindingSource, "DeliveryStreetAddresses"),
                (availableDeliveryTerminalsBindingSource, "AvailableDeliveryTerminals"),
                (deliveryTerminalsBindingSource, "DeliveryTerminals"));

            // The history and opinion panels start hidden; the history is loaded on first display.
            isHistoryLoaded = false;
            historyOrdersModel = null;
            preferredDishesModel = null;
            // Binding the null models leaves the history and preferred lists without data members,
            // so nothing of the previous customer stays visible.
            BindHistory();
            historyOpinionState = HistoryOpinionState.None;
            buttonHistoryVisibility.Checked = false;
            buttonCustomerOpinion.Checked = false;
            // Applies the reset state to the layout, with both the history and the opinion panels
            // hidden.
            AdjustOrdersHistoryCustomerOpinionVisibility();
            InitComponentsOpinionUI(record);
            // The "g" format is the culture's short date plus short time. A record without a
            // survey date shows an empty label.
            lblDateLatestSurvey.Text = record.DateLatestSurvey?.DateTime.ToString("g") ?? string.Empty;

            // Without a loyalty controller the panel is not initialized for this record, and
            // UpdateDynamicAreaState then marks it unsupported.
            if (controller.BraratroCard5Controller != null)
            {
                dynamicBraratroCard5Panel.Initialize(controller, record);
            }

            // The conflict panel starts in the record's state. Later changes of HasConflict arrive
            // through EditDelivery_PropertyChanged.
            if (record.HasConflict)
                ShowConflictPanel();
            else
                HideConflictPanel();

            // The tree, the commands and the confirmation, loyalty and telephony states are
            // brought to the new record while the handlers are still detached.
            TreeListItemsAdjustRecordsVisibility();
            UpdateButtonsEnabled();
            UpdateAddressAndCourierFieldsEnabled(record.HasConflict);
            UpdateButtonDeliveryConfirmation();
            UpdateDynamicAreaState();
            UpdatePbxUI();

            // Attached last, so only changes made after the record is on screen reach the
            // handlers.
            SubscribeToEvents();
        }

        /// <summary>
        /// Sets a binding source's data source together with the DataMembers that hang on it: its
        /// own, or those of the binding sources the designer chained to it (the record's lists).
        /// Mono's BindingSource drops a member set before the data source, and resolves it against
        /// the old list while the data source changes, so the members are cleared first and set
        /// after the data source, when there is data.
        /// </summary>
        private static void SetDataSource(BindingSource source, object dataSource, params (BindingSource Source, string Member)[] members)
        {
            foreach (var member in members)
                member.Source.DataMember = string.Empty;
            source.DataSource = dataSource;
            // For example, BindHistory passes a null model. The data source becomes null and the
            // members stay empty, so the chained lists show nothing instead of resolving a member
            // on nothing.
            if (dataSource == null)
                return;
            // Each member is set only after the data source holds the new object, so it resolves
            // against that object's properties.
            foreach (var member in members)
                member.Source.DataMember = member.Member;
        }

        /// <summary>Shows the loaded history and preferred dishes of the customer (nothing before they are loaded).</summary>
        private void BindHistory()
        {
            SetDataSource(bindingSourceHistoryOrdes, historyOrdersModel, (ordersBindingSource, "Orders"));
            // The preferred dishes source is its own member source: its DataMember names the list
            // inside the model it is bound to.
            SetDataSource(bindingSourcePreferredDishes, preferredDishesModel, (bindingSourcePreferredDishes, "PreferredDishes"));
        }

        /// <summary>Gives each completion editor the model of what it offers for the current record.</summary>
        private void InitializeLookUps()
        {
            // A new dish model is built for each record, from the record, the controller and the
            // shared price list repository. RefreshAvailableProducts reads it, so it has to come
            // first.
            deliveryProductCompletionModel = new DeliveryProductCompletionModel(editDelivery, controller, PriceListsRepository.Instance);
            RefreshAvailableProducts();
            // The dish cell editor is set up from the model after the record's dish list has been
            // filled.
            deliveryProductCompletionModel.SetupLookUpEdit(itemProductCompletion);

            // Each entity model is given the text shown for an entry. Regions, conceptions,
            // operators, marketing sources and order types show NameLocal, and payment types show
            // Name.
            brarovoCompletionRegion.Properties.DataModel = new EntityCompletionDataModel<Brarovo.Data.Region>(region => region.NameLocal, true);
            brarovoCompletionConception.Properties.DataModel = new EntityCompletionDataModel<Conception>(conception => conception.NameLocal, true);
            brarovoCompletionDeliveryOperator.Properties.DataModel = new EntityCompletionDataModel<User>(user => user.NameLocal, true);
            // The courier list is built from the record and from the terminal workload stored just
            // before.
            brarovoCompletionCourier.Properties.DataModel = new DeliveryCourierCompletionModel(editDelivery, deliveryTerminalsWorkload);
            // Order types are narrowed by the nested model below.
            brarovoCompletionOrderType.Properties.DataModel = new DeliveryOrderTypeCompletionModel();
            completionMarketingSource.Properties.DataModel = new EntityCompletionDataModel<MarketingSource>(source => source.NameLocal, true);
            brarovoCompletionItemPaymentType.DataModel = new EntityCompletionDataModel<PaymentType>(paymentType => paymentType.Name, true);
        }

        /// <summary>The dishes offered in the items tree, with their prices for the current terminal and date.</summary>
        private void RefreshAvailableProducts()
        {
            // The model builds a fresh data source and the record takes it as its dish list.
            // EditDelivery_PropertyChanged calls this again when the terminal changes, so the
            // offered dishes follow the terminal.
            editDelivery.UpdateAvailableProducts(deliveryProductCompletionModel.CreateDataSource());
        }

        /// <summary>Order types of a delivery: by courier or pickup.</summary>
        private sealed class DeliveryOrderTypeCompletionModel : EntityCompletionDataModel<OrderType>
        {
            public DeliveryOrderTypeCompletionModel() : base(orderType => orderType.NameLocal, true)
            {
                // The named hard filter keeps an order type only when its service type is courier
                // delivery or pickup; every other type is left out of the list.
                AddHardFilter("Delivery order types", orderType =>
                    orderType.OrderServiceType == OrderServiceType.DELIVERY_BY_COURIER
                    || orderType.OrderServiceType == OrderServiceType.DELIVERY_PICKUP);
            }
        }

        /// <summary>Hides the panel that tells the order is in conflict with its drafts.</summary>
        public void HideConflictPanel()
        {
            panelConflict.Visible = false;
        }

        private void ShowConflictPanel()
        {
            // The sizes captured in the constructor are restored before the panel is shown, so it
            // appears at its designer size whatever size it was left with while hidden.
            panelConflict.Size = panelConflictSize;
            layoutConflictControl.Size = panelLayoutConflictSize;
            panelConflict.Visible = true;
        }

        /// <summary>
        /// Shows the items tree as the records now stand: the data is read again and the guests
        /// are expanded down to their modifiers. The lowest persons count follows the guests that
        /// have dishes.
        /// </summary>
        public void TreeListItemsAdjustRecordsVisibility()
        {
            // The data is read again first, so the expansion applies to the nodes of the current
            // records. The persons count minimum is updated last, from the same records.
            treeListItems.RefreshDataSource();
            treeListItems.CollapseExpandToLevel(true, 2);
            SetSpinEditPersonsCountMinValue();
        }

        /// <summary>The persons count cannot go below the number of guests that have dishes, nor below 1.</summary>
        private void SetSpinEditPersonsCountMinValue()
        {
            // For example, three guests with dishes give a minimum of 3. An order without dishes,
            // or no record yet, counts 0 and gives a minimum of 1.
            var personsWithItems = editDelivery?.ItemRecords.CountPersonsWithOrderItems ?? 0;
            spinEditPersonsCount.Properties.MinValue = Math.Max(1, personsWithItems);
        }

        /// <summary>Enables each command of the editor by what the record allows.</summary>
        private void UpdateButtonsEnabled()
        {
            // CanEdit decides the item, payment, discount and copy commands together below.
            var canEdit = editDelivery.CanEdit;

            // A closed order is still saved for the customer's opinion of it.
            buttonSaveAndClose.Enabled = !editDelivery.IsDraft && (canEdit || editDelivery.CanAddCustomerOpinion);
            buttonCancelDelivery.Enabled = editDelivery.CanCancelDeliveryOrder;
            buttonDeliveryProblem.Enabled = !editDelivery.IsDraft;
            // The switch button works for a draft or for an order in conflict. Its caption names
            // the way back: a draft returns to the delivery, and any other order returns to its
            // draft.
            buttonSwitchBetweenDraftAndOrder.Enabled = editDelivery.IsDraft || editDelivery.HasConflict;
            buttonSwitchBetweenDraftAndOrder.Text = editDelivery.IsDraft ? Properties.Resources.ReturnToDelivery : Properties.Resources.ReturnToDraft;
            // Deleting the draft follows the same rule as switching.
            buttonDeleteDraft.Enabled = editDelivery.IsDraft || editDelivery.HasConflict;
            if (editDelivery.IsDraft)
                buttonClose.Text = Properties.Resources.CloseDraft;

            // The item commands on the buttons and in the tree's popup menu follow CanEdit
            // together, so both ways to a command agree.
            buttonModifers.Enabled = buttonIncrease.Enabled = buttonDecrease.Enabled = buttonDeleteItem.Enabled = canEdit;
            barItemModifers.Enabled = barItemIncreaseAmount.Enabled = barItemDescreaseAmount.Enabled = barItemDelete.Enabled = canEdit;
            buttonNoChange.Enabled = buttonDeletePaymentItem.Enabled = simpleButtonDiscounts.Enabled = canEdit;
            buttonCopyOrder.Enabled = buttonCopyPreferredDishes.Enabled = canEdit;

            // History needs a known customer. The black list needs a saved order of a named
            // customer, so drafts and anonymous guests are excluded.
            buttonHistoryVisibility.Enabled = editDelivery.Customer != null;
            buttonOpenHistoryOrder.Enabled = editDelivery.Customer != null;
            buttonCustomerOpinion.Enabled = editDelivery.CanAddCustomerOpinion;
            buttonBlackList.Enabled = !editDelivery.IsDraft && !editDelivery.IsAnonymousGuest;
            buttonAdditionalInfo.Enabled = !editDelivery.IsAnonymousGuest;
            buttonDeliveryRegionsMap.Enabled = editDelivery.CanUseDeliveryRegionsMap;
            buttonAssignDeliveryTerminal.Enabled = editDelivery.CanAssignDeliveryTerminalAutomatically;
            lookUpEditDeliveryTerminal.Enabled = editDelivery.CanChangeDeliveryTerminal.Result;
        }

        /// <summary>
        /// Address editors can be changed on an editable courier order, the courier by a user who
        /// may assign couriers; neither while the order is in conflict with its drafts.
        /// </summary>
        private void UpdateAddressAndCourierFieldsEnabled(bool hasConflict)
        {
            // For example, an editable pickup order is not a courier delivery, so every address
            // editor is off. Region and courier still follow their own rules, and a conflict
            // switches all of them off.
            var addressEnabled = !hasConflict && editDelivery.CanEdit && editDelivery.IsCourierDelivery;
            gridLookUpEditStreetAddress.Enabled = addressEnabled;
            textEditDeliveryHouse.Enabled = addressEnabled;
            textEditDeliveryBuilding.Enabled = addressEnabled;
            textEditDeliveryFlat.Enabled = addressEnabled;
            textEditDeliveryEntrance.Enabled = addressEnabled;
            textEditDeliveryFloor.Enabled = addressEnabled;
            textEditDeliveryDoorphone.Enabled = addressEnabled;
            memoEditDeliveryAddressComment.Enabled = addressEnabled;
            brarovoCompletionRegion.Enabled = !hasConflict && editDelivery.CanEditRegion();
            brarovoCompletionCourier.Enabled = !hasConflict && editDelivery.CanChangeCourier;
        }

        /// <summary>The confirmation button confirms an unconfirmed order and unconfirms a confirmed one.</summary>
        private void UpdateButtonDeliveryConfirmation()
        {
            buttonDeliveryConfirmation.Enabled = editDelivery.CanChangeConfirmation;
            // Any display status other than Unconfirmed gets the unconfirm caption.
            buttonDeliveryConfirmation.Text = editDelivery.DeliveryDisplayStatus == DeliveryOrderDisplayStatus.Unconfirmed
                ? Properties.Resources.DeliveryConfirm
                : Properties.Resources.DeliveryUnconfirm;
        }

        /// <summary>
        /// The loyalty area (suggestions or combos, coupon, referrer) works only while the
        /// loyalty controller runs for this order; the suggestions and combos also need a terminal
        /// that supports the card.
        /// </summary>
        private void UpdateDynamicAreaState()
        {
            var loyaltyAvailable = controller.BraratroCard5Controller != null;
            // For example, with a loyalty controller but a terminal that does not support the
            // card, the panel is unsupported. Coupon, combos and referrer stay enabled on an
            // editable order.
            dynamicBraratroCard5Panel.Supported = loyaltyAvailable && DeliveryEditController.TerminalSupportsBraratroCard51(editDelivery.DeliveryTerminal);
            comboListButton.Enabled = couponButton.Enabled = referrerButton.Enabled = loyaltyAvailable && editDelivery.CanEdit;
            // The caption is read after Supported is set. It names combos when the panel shows
            // combos and suggestions otherwise.
            loyaltySuggestionsGroupBox.Text = dynamicBraratroCard5Panel.ShowCombos
                ? Properties.Resources.DynamicAreaCombos
                : Properties.Resources.DynamicAreaSuggestions;
        }

        /// <summary>Stores the like (true), dislike (false) or no answer (null) of a survey question.</summary>
        private void UpdateSurveyItemResponseRecord(CheckEdit checkEdit, bool? like)
        {
            // Each survey check box carries its response record in Tag, so a box without one fails
            // the cast.
            editDelivery.SetCustomerMark((SurveyItemResponseRecord)checkEdit.Tag, like);
        }

        /// <summary>Moves the focus to the next (or, with <paramref name="back"/>, previous) row of the items tree; false when there is none.</summary>
        private bool treeListItems_ShiftFocus(bool back)
        {
            var focused = treeListItems.FocusedNode;
            // For example, with focus on the last visible row, NextVisibleNode is null and the
            // method returns false without moving. With no focused row it returns false in both
            // directions.
            var target = focused == null ? null : back ? focused.PrevVisibleNode : focused.NextVisibleNode;
            if (target == null)
                return false;
            treeListItems.SetFocusedNode(target);
            return true;
        }

        /// <summary>Moves the focus from a guest row to the next (or previous) guest.</summary>
        private void treeListItems_ShiftFocusPerson(bool back)
        {
            // Only acts while the focused row is a guest.
            var person = treeListItems.GetFocusedRecord<PersonRecord>();
            if (person == null)
                return;
            // The item records give the node id of the neighbouring guest, or null at the first or
            // last guest. With null the focus stays where it is.
            var position = back
                ? editDelivery.ItemRecords.PositionPrevPerson(person)
                : editDelivery.ItemRecords.PositionNextPerson(person);
            if (position.HasValue)
                treeListItems.SetFocusedNode(treeListItems.FindNodeByID(position.Value));
        }

        /// <summary>Dishes go on item rows: the dish cell of a guest row does not open.</summary>
        private void treeListItems_ShowingEditor(object sender, CancelEventArgs e)
        {
            e.Cancel = treeListItems.FocusedColumn == colItemProduct && treeListItems.GetFocusedRecord<PersonRecord>() != null;
        }

        /// <summary>A dish was picked on an items row: the controller completes the row (modifiers, prices, the next empty row).</summary>
        private void itemProductCompletion_EditValueChanged(object sender, EventArgs e)
        {
            // The open cell editor is posted first, so the focused record holds the dish just
            // picked when it is read.
            treeListItems.PostEditor();
            var record = treeListItems.GetFocusedRecord<OrderItemRecord>();
            // Guest rows and rows still without a dish leave the record untouched.
            if (record == null || record.IsEmpty)
                return;

            // The controller completes the row first. The sums are then recalculated with the
            // completed row, and after that the tree is updated.
            controller.OnProductChanged(editDelivery, record);
            editDelivery.RecalculateSums(true);
            UpdateTreeListItems();
        }

        private void spinEditPersonsCount_EditValueChanged(object sender, EventArgs e)
        {
            // The controller reshapes the guests for the new count before the tree is refreshed.
            // The spin cannot go below the guests that have dishes, because of the minimum set in
            // SetSpinEditPersonsCountMinValue.
            controller.OnPersonsCountChanged(editDelivery);
            UpdateTreeListItems();
        }

        private void checkEditSplitBetweenPersons_CheckedChanged(object sender, EventArgs e)
        {
            // The focused guest item row is passed. With any other row focused, or none, the
            // order's root record is passed instead.
            var focused = treeListItems.GetFocusedRecord<OrderItemPersonRecord>() ?? editDelivery.ItemRecords.RootRecord;
            controller.OnSplitBetweenPersonsChanged(editDelivery, focused);
            UpdateTreeListItems();
        }

        private void brarovoCompletionConception_EditValueChanged(object sender, EventArgs e)
        {
            controller.OnConceptionChanged(editDelivery);
        }

        /// <summary>Keeps the prices, the dish list and the commands in step with the record.</summary>
        private void EditDelivery_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names are matched as strings, so a case reacts only while the record raises
            // exactly that name. Names not listed here are ignored.
            switch (e.PropertyName)
            {
                case "DeliveryTerminal":
                    // The order's prices follow the new terminal first, and then the dish list is
                    // rebuilt. After that, the loyalty controller and the delay prediction are
                    // told, and the commands, loyalty area and history checks are redone for the
                    // terminal.
                    controller.UpdatePrices(editDelivery);
                    RefreshAvailableProducts();
                    controller.OnBraratroCard5DependentPropertyChanged(editDelivery);
                    controller.OnDeliveryDelayPredictionPropertyChanged(editDelivery);
                    UpdateButtonsEnabled();
                    UpdateDynamicAreaState();
                    ValidateOrdersHistory();
                    break;
                // A change of the items concerns only the loyalty controller here.
                case "ItemRecords":
                    controller.OnBraratroCard5DependentPropertyChanged(editDelivery);
                    break;
                case "Courier":
                    // Courier and customer phone changes refresh the telephony UI.
                    UpdatePbxUI();
                    break;
                case "OrderType":
                    // The order type decides the delay prediction, which address and courier
                    // editors are enabled, and the command states.
                    controller.OnDeliveryDelayPredictionPropertyChanged(editDelivery);
                    UpdateAddressAndCourierFieldsEnabled(editDelivery.HasConflict);
                    UpdateButtonsEnabled();
                    break;
                case "DeliveryDate":
                case "DeliveryTime":
                case "DeliveryStreet":
                case "DeliveryHouse":
                    // Date, time, street and house all feed the delay prediction. Only a new date
                    // also revalidates the history.
                    controller.OnDeliveryDelayPredictionPropertyChanged(editDelivery);
                    UpdateButtonsEnabled();
                    if (e.PropertyName == "DeliveryDate")
                        ValidateOrdersHistory();
                    break;
                case "CustomerPhone":
                    // The extra true argument is passed only for a phone change.
                    controller.OnBraratroCard5DependentPropertyChanged(editDelivery, true);
                    UpdatePbxUI();
                    break;
                case "HasConflict":
                    // A conflict raised or cleared while the order is open shows or hides the
                    // panel and locks or unlocks the address, courier and draft commands.
                    if (editDelivery.HasConflict)
                        ShowConflictPanel();
                    else
                        HideConflictPanel();
                    UpdateAddressAndCourierFieldsEnabled(editDelivery.HasConflict);
                    UpdateButtonsEnabled();
                    break;
                case "DeliveryStatus":
                case "DeliveryDisplayStatus":
                    // Either status changes the confirmation caption and enablement, and the other
                    // commands that depend on the status.
                    UpdateButtonDeliveryConfirmation();
                    UpdateButtonsEnabled();
                    break;
            }
        }

        private void buttonSaveAndClose_Click(object sender, EventArgs e)
        {
            // Values still in an open cell editor go to the record first.
            treeListItems.PostEditor();
            gridViewPaymentItems.PostEditor();
            controller.Save(editDelivery, this);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // The tab asks the controller about unsaved changes before it closes (CheckForClose).
            controller.CloseDeliveryTab(editDelivery);
        }

        private void buttonBlackList_Click(object sender, EventArgs e)
        {
            controller.EditBlackListInfo(editDelivery);
        }

        private void buttonAssignDeliveryTerminal_Click(object sender, EventArgs e)
        {
            controller.AssignDeliveryTerminalByAddress(editDelivery);
        }

        private void couponButton_Click(object sender, EventArgs e)
        {
            var couponNumber = AskCouponNumber();
            // A cancel gives null and a blank entry is ignored. The number is trimmed before
            // binding. Without a loyalty controller nothing happens, and UpdateDynamicAreaState
            // disables the button in that case.
            if (!couponNumber.IsNullOrWhiteSpace())
                controller.BraratroCard5Controller?.BindCouponToOrder(editDelivery, couponNumber.Trim());
        }

        /// <summary>Asks the coupon number; null when the operator cancels.</summary>
        private string AskCouponNumber()
        {
            using (var form = new XtraForm { Text = couponButton.Text, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(300, 70), MinimizeBox = false, MaximizeBox = false })
            {
                // The box starts with the coupon already on the order, so confirming it unchanged
                // binds the same number again.
                var number = new TextEdit { Left = 10, Top = 10, Width = 280, EditValue = editDelivery.BraratroCard5Coupon };
                var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 40 };
                var cancel = new SimpleButton { Text = Properties.Resources.BtnCancelText, DialogResult = DialogResult.Cancel, Left = 210, Top = 40 };
                form.Controls.AddRange(new Control[] { number, ok, cancel });
                // Enter confirms and Escape cancels, through AcceptButton and CancelButton.
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                // The text is read before the using block disposes the form and the controls added
                // to it.
                return form.ShowDialog(this) == DialogResult.OK ? number.Text : null;
            }
        }

        private void buttonAdditionalInfo_Click(object sender, EventArgs e)
        {
            // The dialog edits a copy, which reaches the order only on OK.
            var info = editDelivery.CustomerAdditionalInfo;
            // The copy keeps the editability of the original, so the dialog opens read-only when
            // the original cannot be edited.
            var copy = new CustomerAdditionalInfoModel(info.CanEdit) { Gender = info.Gender, Birthdate = info.Birthdate };
            using (var form = new CustomerAdditionalInfoEditForm(copy))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Only gender and birthdate are written back. Cancelling leaves the order's
                    // info untouched.
                    info.Gender = copy.Gender;
                    info.Birthdate = copy.Birthdate;
                }
            }
        }

        private void buttonCopyPreferredDishes_Click(object sender, EventArgs e)
        {
            // Nothing is copied on a read-only order, or before the preferred dishes are loaded.
            if (!editDelivery.CanEdit || preferredDishesModel == null)
                return;

            // Each selected node is read as a preferred dishes item. Nodes without such a record
            // are dropped, and the rest are copied one by one in selection order, each together
            // with the model.
            treeListPreferredDishes.Selection
                .Select(node => treeListPreferredDishes.GetRecord<PreferredDishesItemBase>(node))
                .Where(record => record != null)
                .ToList()
                .ForEach(record => controller.CopyPreferredDishesItems(editDelivery, record, preferredDishesModel));

            // The tree is refreshed once, after all the copies.
            TreeListItemsAdjustRecordsVisibility();
        }

        /// <summary>IAddRemoveEventHandlers: the host attaches the editor's handlers.</summary>
        public void AddEventHandlers() => SubscribeToEvents();

        /// <summary>IAddRemoveEventHandlers: the host detaches the editor's handlers.</summary>
        public void RemoveEventHandlers() => UnsubscribeFromEvents();

        /// <summary>
        /// Attaches each handler of the editor to its control's event. The five that the designer
        /// attaches (combo list, discounts, dish filter, amount changing, order type changing) stay
        /// there.
        /// </summary>
        private void SubscribeToEvents()
        {
            // A second call returns here, so no handler is attached twice.
            if (eventsSubscribed)
                return;

            // Needs editDelivery to be set, so InitializeView has to come first. AddEventHandlers
            // before any record would fail on this line.
            editDelivery.PropertyChanged += EditDelivery_PropertyChanged;
            // The PbxManager singleton keeps a reference to this handler, and through it to this
            // control, until UnsubscribeFromEvents runs; Dispose calls it.
            PbxManager.Instance.Changed += PbxManagerChanged;
            toolTipController.DefaultController.GetActiveObjectInfo += toolTipController_DefaultController_GetActiveObjectInfo;

            // Command buttons; each handler calls the controller or opens a dialog for the current
            // record.
            buttonSaveAndClose.Click += buttonSaveAndClose_Click;
            buttonClose.Click += buttonClose_Click;
            buttonCancelDelivery.Click += buttonCancelDelivery_Click;
            buttonDeliveryProblem.Click += buttonDeliveryProblem_Click;
            buttonDeliveryConfirmation.Click += buttonDeliveryConfirmation_Click;
            buttonSwitchBetweenDraftAndOrder.Click += buttonSwitchBetweenDraftAndOrder_Click;
            buttonDeleteDraft.Click += buttonDeleteDraft_Click;
            buttonBlackList.Click += buttonBlackList_Click;
            buttonAdditionalInfo.Click += buttonAdditionalInfo_Click;
            buttonCallToCustomer.Click += buttonCallToCustomer_Click;
            buttonCallToCourier.Click += buttonCallToCourier_Click;
            buttonDeliveryRegionsMap.Click += buttonDeliveryRegionsMap_Click;
            buttonAssignDeliveryTerminal.Click += buttonAssignDeliveryTerminal_Click;
            couponButton.Click += couponButton_Click;
            referrerButton.Click += referrerButton_Click;

            // Value changes of the order editors, which the controller turns into price, delay or
            // guest changes.
            lookUpEditDeliveryTerminal.EditValueChanged += LookUpEditDeliveryTerminalEditValueChanged;
            dateEditDeliveryDate.EditValueChanged += dateEditDeliveryDate_EditValueChanged;
            timeEditDeliveryTime.EditValueChanged += timeEditDeliveryTime_EditValueChanged;
            gridLookUpEditStreetAddress.TextChanged += gridLookUpEditStreetAddress_TextChanged;
            textEditDeliveryHouse.EditValueChanged += Address_Changed;
            textEditDeliveryBuilding.EditValueChanged += Address_Changed;
            textEditDeliveryFlat.EditValueChanged += Address_Changed;
            brarovoCompletionConception.EditValueChanged += brarovoCompletionConception_EditValueChanged;
            spinEditPersonsCount.EditValueChanged += spinEditPersonsCount_EditValueChanged;
            checkEditSplitBetweenPersons.CheckedChanged += checkEditSplitBetweenPersons_CheckedChanged;

            treeListItems.MouseDown += treeListItems_MouseDown;
            treeListItems.ShowingEditor += treeListItems_ShowingEditor;
            buttonModifers.Click += buttonModifers_Click;
            buttonIncrease.Click += buttonIncrease_Click;
            buttonDecrease.Click += buttonDecrease_Click;
            buttonDeleteItem.Click += buttonDelete_Click;
            barItemModifers.ItemClick += barItemModifers_ItemClick;
            barItemIncreaseAmount.ItemClick += barItemIncreaseAmount_ItemClick;
            barItemDescreaseAmount.ItemClick += barItemDescreaseAmount_ItemClick;
            barItemDelete.ItemClick += barItemDelete_ItemClick;
            itemTextEdit.KeyDown += itemTextEdit_KeyDown;
            itemSpinEdit.KeyDown += itemSpinEdit_KeyDown;
            // These are repository item events, raised by the cell editors the tree creates from
            // it. The popup pair saves and restores the search layout.
            itemProductCompletion.EditValueChanged += itemProductCompletion_EditValueChanged;
            itemProductCompletion.CloseUp += ItemProductCompletionOnCloseUp;
            itemProductCompletion.Popup += ItemProductCompletionOnPopup;

            buttonNoChange.Click += buttonNoChange_Click;
            buttonDeletePaymentItem.Click += buttonDeletePaymentItem_Click;
            // Payment type edits are seen both while changing, when they can still be cancelled,
            // and after they are taken.
            brarovoCompletionItemPaymentType.EditValueChanging += brarovoCompletionItemPaymentType_EditValueChanging;
            brarovoCompletionItemPaymentType.EditValueChanged += brarovoCompletionItemPaymentType_EditValueChanged;
            spinEditPaymentItemSum.EditValueChanged += sumEditPaymentItemSum_EditValueChanged;

            buttonHistoryVisibility.Click += buttonHistoryVisibility_Click;
            buttonCustomerOpinion.Click += buttonCustomerOpinion_Click;
            buttonOpenHistoryOrder.Click += buttonOpenHistoryOrder_Click;
            buttonCopyOrder.Click += buttonCopyOrder_Click;
            buttonCopyPreferredDishes.Click += buttonCopyPreferredDishes_Click;
            treeListOrdersHistory.ShowingEditor += treeListOrdersHistory_ShowingEditor;
            treeListOrdersHistory.GetNodeDisplayValue += treeListOrdersHistory_GetNodeDisplayValue;
            treeListOrdersHistory.NodeCellStyle += treeListOrdersHistory_NodeCellStyle;
            treeListOrdersHistory.CustomNodeCellEdit += treeListOrdersHistory_CustomNodeCellEdit;

            // Set only after every handler is attached.
            eventsSubscribed = true;
        }

        /// <summary>Detaches every handler that <see cref="SubscribeToEvents"/> attached.</summary>
        public void UnsubscribeFromEvents()
        {
            // Makes repeated calls do nothing. InitializeView, RemoveEventHandlers and Dispose can
            // each call this in turn.
            if (!eventsSubscribed)
                return;

            // Removes the handler from the record editDelivery holds now. InitializeView calls
            // this before replacing editDelivery, so this is the record the handler was attached
            // to.
            editDelivery.PropertyChanged -= EditDelivery_PropertyChanged;
            PbxManager.Instance.Changed -= PbxManagerChanged;
            toolTipController.DefaultController.GetActiveObjectInfo -= toolTipController_DefaultController_GetActiveObjectInfo;

            // Each removal here matches an attachment in SubscribeToEvents. A handler added there
            // needs its removal here, or it stays attached to the control across records and runs
            // twice after the next subscribe.
            buttonSaveAndClose.Click -= buttonSaveAndClose_Click;
            buttonClose.Click -= buttonClose_Click;
            buttonCancelDelivery.Click -= buttonCancelDelivery_Click;
            buttonDeliveryProblem.Click -= buttonDeliveryProblem_Click;
            buttonDeliveryConfirmation.Click -= buttonDeliveryConfirmation_Click;
            buttonSwitchBetweenDraftAndOrder.Click -= buttonSwitchBetweenDraftAndOrder_Click;
            buttonDeleteDraft.Click -= buttonDeleteDraft_Click;
            buttonBlackList.Click -= buttonBlackList_Click;
            buttonAdditionalInfo.Click -= buttonAdditionalInfo_Click;
            buttonCallToCustomer.Click -= buttonCallToCustomer_Click;
            buttonCallToCourier.Click -= buttonCallToCourier_Click;
            buttonDeliveryRegionsMap.Click -= buttonDeliveryRegionsMap_Click;
            buttonAssignDeliveryTerminal.Click -= buttonAssignDeliveryTerminal_Click;
            couponButton.Click -= couponButton_Click;
            referrerButton.Click -= referrerButton_Click;

            lookUpEditDeliveryTerminal.EditValueChanged -= LookUpEditDeliveryTerminalEditValueChanged;
            dateEditDeliveryDate.EditValueChanged -= dateEditDeliveryDate_EditValueChanged;
            timeEditDeliveryTime.EditValueChanged -= timeEditDeliveryTime_EditValueChanged;
            gridLookUpEditStreetAddress.TextChanged -= gridLookUpEditStreetAddress_TextChanged;
            textEditDeliveryHouse.EditValueChanged -= Address_Changed;
            textEditDeliveryBuilding.EditValueChanged -= Address_Changed;
            textEditDeliveryFlat.EditValueChanged -= Address_Changed;
            brarovoCompletionConception.EditValueChanged -= brarovoCompletionConception_EditValueChanged;
            spinEditPersonsCount.EditValueChanged -= spinEditPersonsCount_EditValueChanged;
            checkEditSplitBetweenPersons.CheckedChanged -= checkEditSplitBetweenPersons_CheckedChanged;

            treeListItems.MouseDown -= treeListItems_MouseDown;
            treeListItems.ShowingEditor -= treeListItems_ShowingEditor;
            buttonModifers.Click -= buttonModifers_Click;
            buttonIncrease.Click -= buttonIncrease_Click;
            buttonDecrease.Click -= buttonDecrease_Click;
            buttonDeleteItem.Click -= buttonDelete_Click;
            barItemModifers.ItemClick -= barItemModifers_ItemClick;
            barItemIncreaseAmount.ItemClick -= barItemIncreaseAmount_ItemClick;
            barItemDescreaseAmount.ItemClick -= barItemDescreaseAmount_ItemClick;
            barItemDelete.ItemClick -= barItemDelete_ItemClick;
            itemTextEdit.KeyDown -= itemTextEdit_KeyDown;
            itemSpinEdit.KeyDown -= itemSpinEdit_KeyDown;
            itemProductCompletion.EditValueChanged -= itemProductCompletion_EditValueChanged;
            itemProductCompletion.CloseUp -= ItemProductCompletionOnCloseUp;
            itemProductCompletion.Popup -= ItemProductCompletionOnPopup;

            buttonNoChange.Click -= buttonNoChange_Click;
            buttonDeletePaymentItem.Click -= buttonDeletePaymentItem_Click;
            brarovoCompletionItemPaymentType.EditValueChanging -= brarovoCompletionItemPaymentType_EditValueChanging;
            brarovoCompletionItemPaymentType.EditValueChanged -= brarovoCompletionItemPaymentType_EditValueChanged;
            spinEditPaymentItemSum.EditValueChanged -= sumEditPaymentItemSum_EditValueChanged;

            buttonHistoryVisibility.Click -= buttonHistoryVisibility_Click;
            buttonCustomerOpinion.Click -= buttonCustomerOpinion_Click;
            buttonOpenHistoryOrder.Click -= buttonOpenHistoryOrder_Click;
            buttonCopyOrder.Click -= buttonCopyOrder_Click;
            buttonCopyPreferredDishes.Click -= buttonCopyPreferredDishes_Click;
            treeListOrdersHistory.ShowingEditor -= treeListOrdersHistory_ShowingEditor;
            treeListOrdersHistory.GetNodeDisplayValue -= treeListOrdersHistory_GetNodeDisplayValue;
            treeListOrdersHistory.NodeCellStyle -= treeListOrdersHistory_NodeCellStyle;
            treeListOrdersHistory.CustomNodeCellEdit -= treeListOrdersHistory_CustomNodeCellEdit;

            // Cleared last, after every handler is detached, so the next SubscribeToEvents
            // attaches the full set again.
            eventsSubscribed = false;
        }

        #endregion
    }
}
