namespace Brarovo.Plugin.Delivery {
	internal partial class DeliveryOrderEditControl : DevExpress.XtraEditors.XtraUserControl, Brarovo.Framework.Common.ICheckForClose, Brarovo.UI.IAddRemoveEventHandlers {
		#region Component Designer generated code
		private void InitializeComponentPart3() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderEditControl));
			Brarovo.UI.Common.Controls.BrarovoGrid.DefaultMenuItemsFactory gridPaymentItems_MenuItemsFactory = new Brarovo.UI.Common.Controls.BrarovoGrid.DefaultMenuItemsFactory();
			DevExpress.Utils.SerializableAppearanceObject gridPaymentItems_brarovoCompletionItemPaymentType_Appearance = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject treeListItems_itemProductCompletion_Appearance = new DevExpress.Utils.SerializableAppearanceObject();
			this.layoutControlItemAddressDetails.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemAddressDetails.AppearanceItemCaption.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.layoutControlItemAddressDetails.Control = this.memoEditAddressDetails;
			this.layoutControlItemAddressDetails.Location = new System.Drawing.Point(0, 72);
			this.layoutControlItemAddressDetails.Name = "layoutControlItemAddressDetails";
			this.layoutControlItemAddressDetails.Size = new System.Drawing.Size(531, 34);
			resources.ApplyResources(this.layoutControlItemAddressDetails, "layoutControlItemAddressDetails");
			this.layoutControlItemAddressDetails.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemAddressDetails.TextSize = new System.Drawing.Size(65, 26);
			this.layoutControlItemAddressDetails.TextToControlDistance = 5;
			this.layoutControlItemFlat.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemFlat.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemFlat.Control = this.textEditDeliveryFlat;
			resources.ApplyResources(this.layoutControlItemFlat, "layoutControlItemFlat");
			this.layoutControlItemFlat.Location = new System.Drawing.Point(302, 106);
			this.layoutControlItemFlat.Name = "layoutControlItemFlat";
			this.layoutControlItemFlat.Size = new System.Drawing.Size(105, 24);
			this.layoutControlItemFlat.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.layoutControlItemFlat.TextSize = new System.Drawing.Size(46, 13);
			this.layoutControlItemFlat.TextToControlDistance = 5;
			this.layoutControlItemHouse.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemHouse.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemHouse.Control = this.textEditDeliveryHouse;
			resources.ApplyResources(this.layoutControlItemHouse, "layoutControlItemHouse");
			this.layoutControlItemHouse.Location = new System.Drawing.Point(274, 48);
			this.layoutControlItemHouse.Name = "layoutControlItemHouse";
			this.layoutControlItemHouse.Size = new System.Drawing.Size(124, 24);
			this.layoutControlItemHouse.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemHouse.TextSize = new System.Drawing.Size(65, 13);
			this.layoutControlItemHouse.TextToControlDistance = 5;
			this.layoutControlItemBuilding.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemBuilding.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemBuilding.Control = this.textEditDeliveryBuilding;
			resources.ApplyResources(this.layoutControlItemBuilding, "layoutControlItemBuilding");
			this.layoutControlItemBuilding.Location = new System.Drawing.Point(398, 48);
			this.layoutControlItemBuilding.Name = "layoutControlItem1";
			this.layoutControlItemBuilding.Size = new System.Drawing.Size(133, 24);
			this.layoutControlItemBuilding.TextSize = new System.Drawing.Size(76, 13);
			this.emptySpaceItem15.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem15, "emptySpaceItem15");
			this.emptySpaceItem15.Location = new System.Drawing.Point(149, 106);
			this.emptySpaceItem15.Name = "emptySpaceItem15";
			this.emptySpaceItem15.Size = new System.Drawing.Size(10, 24);
			this.emptySpaceItem15.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemEntrance.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemEntrance.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemEntrance.Control = this.textEditDeliveryEntrance;
			resources.ApplyResources(this.layoutControlItemEntrance, "layoutControlItemEntrance");
			this.layoutControlItemEntrance.Location = new System.Drawing.Point(0, 106);
			this.layoutControlItemEntrance.Name = "layoutControlItemEntrance";
			this.layoutControlItemEntrance.Size = new System.Drawing.Size(139, 24);
			this.layoutControlItemEntrance.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemEntrance.TextSize = new System.Drawing.Size(65, 13);
			this.layoutControlItemEntrance.TextToControlDistance = 5;
			this.emptySpaceItem19.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem19, "emptySpaceItem19");
			this.emptySpaceItem19.Location = new System.Drawing.Point(139, 106);
			this.emptySpaceItem19.Name = "emptySpaceItem19";
			this.emptySpaceItem19.Size = new System.Drawing.Size(10, 24);
			this.emptySpaceItem19.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemFloor.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemFloor.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemFloor.Control = this.textEditDeliveryFloor;
			resources.ApplyResources(this.layoutControlItemFloor, "layoutControlItemFloor");
			this.layoutControlItemFloor.Location = new System.Drawing.Point(159, 106);
			this.layoutControlItemFloor.Name = "layoutControlItemFloor";
			this.layoutControlItemFloor.Size = new System.Drawing.Size(133, 24);
			this.layoutControlItemFloor.TextSize = new System.Drawing.Size(76, 13);
			this.emptySpaceItem20.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem20, "emptySpaceItem20");
			this.emptySpaceItem20.Location = new System.Drawing.Point(292, 106);
			this.emptySpaceItem20.Name = "emptySpaceItem20";
			this.emptySpaceItem20.Size = new System.Drawing.Size(10, 24);
			this.emptySpaceItem20.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemLine1.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemLine1.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemLine1.Control = this.textEditDeliveryLine1;
			resources.ApplyResources(this.layoutControlItemLine1, "layoutControlItemLine1");
			this.layoutControlItemLine1.Location = new System.Drawing.Point(0, 24);
			this.layoutControlItemLine1.Name = "layoutControlItemLine1";
			this.layoutControlItemLine1.Size = new System.Drawing.Size(531, 24);
			this.layoutControlItemLine1.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemLine1.TextSize = new System.Drawing.Size(65, 13);
			this.layoutControlItemLine1.TextToControlDistance = 5;
			this.groupPaymentDiscount.Controls.Add(this.layoutControlPaymentsDiscounts);
			resources.ApplyResources(this.groupPaymentDiscount, "groupPaymentDiscount");
			this.groupPaymentDiscount.Name = "groupPaymentDiscount";
			this.groupPaymentDiscount.ToolTipController = this.toolTipController.DefaultController;
			this.layoutControlPaymentsDiscounts.AllowCustomization = false;
			this.layoutControlPaymentsDiscounts.Controls.Add(this.simpleButtonDiscounts);
			this.layoutControlPaymentsDiscounts.Controls.Add(this.tableLayoutPanel1);
			this.layoutControlPaymentsDiscounts.Controls.Add(this.buttonDeletePaymentItem);
			this.layoutControlPaymentsDiscounts.Controls.Add(this.gridPaymentItems);
			this.layoutControlPaymentsDiscounts.Controls.Add(this.buttonNoChange);
			resources.ApplyResources(this.layoutControlPaymentsDiscounts, "layoutControlPaymentsDiscounts");
			this.layoutControlPaymentsDiscounts.Name = "layoutControlPaymentsDiscounts";
			this.layoutControlPaymentsDiscounts.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1238, 414, 321, 372);
			this.layoutControlPaymentsDiscounts.OptionsFocus.EnableAutoTabOrder = false;
			this.layoutControlPaymentsDiscounts.Root = this.layoutControlGroupPaymentDiscount;
			this.simpleButtonDiscounts.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DiscountButtonText", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.simpleButtonDiscounts, "simpleButtonDiscounts");
			this.simpleButtonDiscounts.Name = "simpleButtonDiscounts";
			this.simpleButtonDiscounts.StyleController = this.layoutControlPaymentsDiscounts;
			this.simpleButtonDiscounts.Click += new System.EventHandler(this.simpleButtonDiscounts_Click);
			resources.ApplyResources(this.buttonDeletePaymentItem, "buttonDeletePaymentItem");
			this.buttonDeletePaymentItem.Name = "buttonDeletePaymentItem";
			this.buttonDeletePaymentItem.StyleController = this.layoutControlPaymentsDiscounts;
			this.gridPaymentItems.ColumnsRemovingAvailable = true;
			this.gridPaymentItems.Cursor = System.Windows.Forms.Cursors.Default;
			this.gridPaymentItems.DataSource = this.paymentItemRecordsBindingSource;
			resources.ApplyResources(this.gridPaymentItems, "gridPaymentItems");
			this.gridPaymentItems.MainView = this.gridViewPaymentItems;
			this.gridPaymentItems.MenuItemsFactory = gridPaymentItems_MenuItemsFactory;
			this.gridPaymentItems.Name = "gridPaymentItems";
			this.gridPaymentItems.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEditPaymentItemSum,
            this.brarovoCompletionItemPaymentType});
			this.gridPaymentItems.RestoreLayout = true;
			this.gridPaymentItems.ShowAddMenuItem = false;
			this.gridPaymentItems.ShowClipboardMenu = false;
			this.gridPaymentItems.ShowContextMenu = false;
			this.gridPaymentItems.ShowDeleteMenuItem = false;
			this.gridPaymentItems.ShowEditMenuItem = false;
			this.gridPaymentItems.UseMultyColumnSortHelper = false;
			this.gridPaymentItems.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewPaymentItems});
			// 
			// paymentItemRecordsBindingSource
			// 
			this.paymentItemRecordsBindingSource.DataMember = "PaymentItemRecords";
			this.paymentItemRecordsBindingSource.DataSource = this.bindingSource;
			// 
			// gridViewPaymentItems
			// 
			this.gridViewPaymentItems.Appearance.FocusedCell.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.FocusedCell.BackColor")));
			this.gridViewPaymentItems.Appearance.FocusedCell.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.FocusedCell.ForeColor")));
			this.gridViewPaymentItems.Appearance.FocusedCell.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.FocusedCell.Options.UseForeColor = true;
			this.gridViewPaymentItems.Appearance.FocusedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.FocusedRow.BackColor")));
			this.gridViewPaymentItems.Appearance.FocusedRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.FocusedRow.ForeColor")));
			this.gridViewPaymentItems.Appearance.FocusedRow.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.FocusedRow.Options.UseForeColor = true;
			this.gridViewPaymentItems.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.HideSelectionRow.BackColor")));
			this.gridViewPaymentItems.Appearance.HideSelectionRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.HideSelectionRow.ForeColor")));
			this.gridViewPaymentItems.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.HideSelectionRow.Options.UseForeColor = true;
			this.gridViewPaymentItems.Appearance.HorzLine.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.HorzLine.BackColor")));
			this.gridViewPaymentItems.Appearance.HorzLine.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.HorzLine.ForeColor")));
			this.gridViewPaymentItems.Appearance.HorzLine.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.HorzLine.Options.UseForeColor = true;
			this.gridViewPaymentItems.Appearance.OddRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.OddRow.BackColor")));
			this.gridViewPaymentItems.Appearance.OddRow.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.SelectedRow.BackColor")));
			this.gridViewPaymentItems.Appearance.SelectedRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewPaymentItems.Appearance.SelectedRow.ForeColor")));
			this.gridViewPaymentItems.Appearance.SelectedRow.Options.UseBackColor = true;
			this.gridViewPaymentItems.Appearance.SelectedRow.Options.UseForeColor = true;
			this.gridViewPaymentItems.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colPaymentType,
            this.colTypeProperties,
            this.colSum});
			this.gridViewPaymentItems.GridControl = this.gridPaymentItems;
			this.gridViewPaymentItems.Name = "gridViewPaymentItems";
			this.gridViewPaymentItems.OptionsCustomization.AllowColumnMoving = false;
			this.gridViewPaymentItems.OptionsCustomization.AllowFilter = false;
			this.gridViewPaymentItems.OptionsCustomization.AllowSort = false;
			this.gridViewPaymentItems.OptionsMenu.EnableColumnMenu = false;
			this.gridViewPaymentItems.OptionsMenu.EnableFooterMenu = false;
			this.gridViewPaymentItems.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridViewPaymentItems.OptionsView.EnableAppearanceOddRow = true;
			this.gridViewPaymentItems.OptionsView.ShowGroupPanel = false;
			// 
			// colPaymentType
			// 
			resources.ApplyResources(this.colPaymentType, "colPaymentType");
			this.colPaymentType.ColumnEdit = this.brarovoCompletionItemPaymentType;
			this.colPaymentType.FieldName = "PaymentType";
			this.colPaymentType.Name = "colPaymentType";
			this.colPaymentType.OptionsColumn.AllowMove = false;
			this.colPaymentType.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
			// 
			// brarovoCompletionItemPaymentType
			// 
			this.brarovoCompletionItemPaymentType.AddIfNotExists = false;
			this.brarovoCompletionItemPaymentType.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			resources.ApplyResources(this.brarovoCompletionItemPaymentType, "brarovoCompletionItemPaymentType");
			this.brarovoCompletionItemPaymentType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons1"))), resources.GetString("brarovoCompletionItemPaymentType.Buttons2"), ((int)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons3"))), ((bool)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons4"))), ((bool)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons5"))), ((bool)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), gridPaymentItems_brarovoCompletionItemPaymentType_Appearance, resources.GetString("brarovoCompletionItemPaymentType.Buttons9"), resources.GetObject("brarovoCompletionItemPaymentType.Buttons10"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons11"))), ((bool)(resources.GetObject("brarovoCompletionItemPaymentType.Buttons12"))))});
			this.brarovoCompletionItemPaymentType.CurrentObject = null;
			this.brarovoCompletionItemPaymentType.DataModel = null;
			this.brarovoCompletionItemPaymentType.DropDownRows = 13;
			this.brarovoCompletionItemPaymentType.ExactNameDeletedITemsShow = true;
			this.brarovoCompletionItemPaymentType.FirstColumnWidth = 20;
			this.brarovoCompletionItemPaymentType.HotTrackItems = false;
			this.brarovoCompletionItemPaymentType.ImmediatePopup = true;
			this.brarovoCompletionItemPaymentType.Name = "brarovoCompletionItemPaymentType";
			this.brarovoCompletionItemPaymentType.ShowAddButton = true;
			this.brarovoCompletionItemPaymentType.ShowEditButton = true;
			this.brarovoCompletionItemPaymentType.ShowFooter = false;
			this.brarovoCompletionItemPaymentType.ShowHeader = false;
			this.brarovoCompletionItemPaymentType.ShowPopupShadow = false;
			this.brarovoCompletionItemPaymentType.SortData = true;
			this.brarovoCompletionItemPaymentType.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			this.brarovoCompletionItemPaymentType.ValidateOnEnterKey = true;
			// 
			// colTypeProperties
			// 
			resources.ApplyResources(this.colTypeProperties, "colTypeProperties");
			this.colTypeProperties.FieldName = "PropertiesText";
			this.colTypeProperties.Name = "colTypeProperties";
			this.colTypeProperties.OptionsColumn.AllowMove = false;
			this.colTypeProperties.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
			// 
			// colSum
			// 
			resources.ApplyResources(this.colSum, "colSum");
			this.colSum.ColumnEdit = this.spinEditPaymentItemSum;
			this.colSum.DisplayFormat.FormatString = "n2";
			this.colSum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.colSum.FieldName = "Sum";
			this.colSum.Name = "colSum";
			this.colSum.OptionsColumn.AllowMove = false;
			this.colSum.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
			// 
			// spinEditPaymentItemSum
			// 
			resources.ApplyResources(this.spinEditPaymentItemSum, "spinEditPaymentItemSum");
			this.spinEditPaymentItemSum.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinEditPaymentItemSum.DisplayFormat.FormatString = "n2";
			this.spinEditPaymentItemSum.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.spinEditPaymentItemSum.EditFormat.FormatString = "n2";
			this.spinEditPaymentItemSum.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.spinEditPaymentItemSum.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.spinEditPaymentItemSum.Mask.EditMask = resources.GetString("spinEditPaymentItemSum.Mask.EditMask");
			this.spinEditPaymentItemSum.Mask.ShowPlaceHolders = ((bool)(resources.GetObject("spinEditPaymentItemSum.Mask.ShowPlaceHolders")));
			this.spinEditPaymentItemSum.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("spinEditPaymentItemSum.Mask.UseMaskAsDisplayFormat")));
			this.spinEditPaymentItemSum.MaxValue = new decimal(new int[] {
            1410065408,
            2,
            0,
            0});
			this.spinEditPaymentItemSum.Name = "spinEditPaymentItemSum";
			// 
			// buttonNoChange
			// 
			resources.ApplyResources(this.buttonNoChange, "buttonNoChange");
			this.buttonNoChange.Name = "buttonNoChange";
			this.buttonNoChange.StyleController = this.layoutControlPaymentsDiscounts;
			// 
			// layoutControlGroupPaymentDiscount
			// 
			resources.ApplyResources(this.layoutControlGroupPaymentDiscount, "layoutControlGroupPaymentDiscount");
			this.layoutControlGroupPaymentDiscount.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemNoChange,
            this.layoutDeliveryPaymentItems,
            this.layoutControlItemRemovePayment,
            this.layoutControlItem47,
            this.layoutControlItem49});
			this.layoutControlGroupPaymentDiscount.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroupPaymentDiscount.Name = "layoutControlGroupPaymentDiscount";
			this.layoutControlGroupPaymentDiscount.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 1, 0);
			this.layoutControlGroupPaymentDiscount.Size = new System.Drawing.Size(250, 363);
			this.layoutControlGroupPaymentDiscount.TextVisible = false;
			// 
			// layoutControlItemNoChange
			// 
			this.layoutControlItemNoChange.Control = this.buttonNoChange;
			resources.ApplyResources(this.layoutControlItemNoChange, "layoutControlItemNoChange");
			this.layoutControlItemNoChange.Location = new System.Drawing.Point(57, 336);
			this.layoutControlItemNoChange.Name = "layoutControlItemNoChange";
			this.layoutControlItemNoChange.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemNoChange.Size = new System.Drawing.Size(189, 24);
			this.layoutControlItemNoChange.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemNoChange.TextVisible = false;
			// 
			// layoutDeliveryPaymentItems
			// 
			this.layoutDeliveryPaymentItems.Control = this.gridPaymentItems;
			resources.ApplyResources(this.layoutDeliveryPaymentItems, "layoutDeliveryPaymentItems");
			this.layoutDeliveryPaymentItems.Location = new System.Drawing.Point(0, 115);
			this.layoutDeliveryPaymentItems.Name = "layoutDeliveryPaymentItems";
			this.layoutDeliveryPaymentItems.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 0);
			this.layoutDeliveryPaymentItems.Size = new System.Drawing.Size(246, 221);
			this.layoutDeliveryPaymentItems.TextSize = new System.Drawing.Size(0, 0);
			this.layoutDeliveryPaymentItems.TextVisible = false;
			// 
			// layoutControlItemRemovePayment
			// 
			this.layoutControlItemRemovePayment.Control = this.buttonDeletePaymentItem;
			resources.ApplyResources(this.layoutControlItemRemovePayment, "layoutControlItemRemovePayment");
			this.layoutControlItemRemovePayment.Location = new System.Drawing.Point(0, 336);
			this.layoutControlItemRemovePayment.Name = "layoutControlItemRemovePayment";
			this.layoutControlItemRemovePayment.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemRemovePayment.Size = new System.Drawing.Size(57, 24);
			this.layoutControlItemRemovePayment.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemRemovePayment.TextVisible = false;
			// 
			// layoutControlItem47
			// 
			this.layoutControlItem47.Control = this.tableLayoutPanel1;
			resources.ApplyResources(this.layoutControlItem47, "layoutControlItem47");
			this.layoutControlItem47.Location = new System.Drawing.Point(0, 26);
			this.layoutControlItem47.Name = "layoutControlItem47";
			this.layoutControlItem47.Size = new System.Drawing.Size(246, 89);
			this.layoutControlItem47.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem47.TextVisible = false;
			// 
			// layoutControlItem49
			// 
			this.layoutControlItem49.Control = this.simpleButtonDiscounts;
			resources.ApplyResources(this.layoutControlItem49, "layoutControlItem49");
			this.layoutControlItem49.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem49.Name = "layoutControlItem49";
			this.layoutControlItem49.Size = new System.Drawing.Size(246, 26);
			this.layoutControlItem49.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem49.TextVisible = false;
			this.groupControlItems.Controls.Add(this.layoutControlOrderItems);
			resources.ApplyResources(this.groupControlItems, "groupControlItems");
			this.groupControlItems.Name = "groupControlItems";
			this.groupControlItems.ToolTipController = this.toolTipController.DefaultController;
			this.layoutControlOrderItems.AllowCustomization = false;
			this.layoutControlOrderItems.Controls.Add(this.buttonDeleteItem);
			this.layoutControlOrderItems.Controls.Add(this.buttonModifers);
			this.layoutControlOrderItems.Controls.Add(this.buttonDecrease);
			this.layoutControlOrderItems.Controls.Add(this.buttonIncrease);
			this.layoutControlOrderItems.Controls.Add(this.treeListItems);
			this.layoutControlOrderItems.Controls.Add(this.checkEditSplitBetweenPersons);
			this.layoutControlOrderItems.Controls.Add(this.spinEditPersonsCount);
			resources.ApplyResources(this.layoutControlOrderItems, "layoutControlOrderItems");
			this.layoutControlOrderItems.Name = "layoutControlOrderItems";
			this.layoutControlOrderItems.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1228, 140, 407, 350);
			this.layoutControlOrderItems.OptionsFocus.EnableAutoTabOrder = false;
			this.layoutControlOrderItems.Root = this.layoutControlGroupPersonsCountSplitBetweenPersons;
			resources.ApplyResources(this.buttonDeleteItem, "buttonDeleteItem");
			this.buttonDeleteItem.Name = "buttonDeleteItem";
			this.buttonDeleteItem.StyleController = this.layoutControlOrderItems;
			this.buttonDeleteItem.TabStop = false;
			resources.ApplyResources(this.buttonModifers, "buttonModifers");
			this.buttonModifers.Name = "buttonModifers";
			this.buttonModifers.StyleController = this.layoutControlOrderItems;
			this.buttonModifers.TabStop = false;
			resources.ApplyResources(this.buttonDecrease, "buttonDecrease");
			this.buttonDecrease.Name = "buttonDecrease";
			this.buttonDecrease.StyleController = this.layoutControlOrderItems;
			this.buttonDecrease.TabStop = false;
			resources.ApplyResources(this.buttonIncrease, "buttonIncrease");
			this.buttonIncrease.Name = "buttonIncrease";
			this.buttonIncrease.StyleController = this.layoutControlOrderItems;
			this.buttonIncrease.TabStop = false;
			this.treeListItems.Appearance.FocusedCell.Options.UseBackColor = true;
			this.treeListItems.Appearance.FocusedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.FocusedRow.BackColor")));
			this.treeListItems.Appearance.FocusedRow.Options.UseBackColor = true;
			this.treeListItems.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.HideSelectionRow.BackColor")));
			this.treeListItems.Appearance.HideSelectionRow.Options.UseBackColor = true;
			this.treeListItems.Appearance.SelectedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("treeListItems.Appearance.SelectedRow.BackColor")));
			this.treeListItems.Appearance.SelectedRow.Options.UseBackColor = true;
			this.treeListItems.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colPersonName,
            this.colItemProduct,
            this.colItemAmount,
            this.colComment,
            this.colItemPrice,
            this.colItemSum});
			this.treeListItems.DataSource = this.itemRecordsBindingSource;
			this.treeListItems.KeyFieldName = "Id";
			resources.ApplyResources(this.treeListItems, "treeListItems");
			this.treeListItems.MenuManager = this.barManager;
			this.treeListItems.Name = "treeListItems";
			this.treeListItems.OptionsMenu.EnableColumnMenu = false;
			this.treeListItems.OptionsMenu.EnableFooterMenu = false;
			this.treeListItems.OptionsNavigation.AutoMoveRowFocus = true;
			this.treeListItems.OptionsNavigation.UseTabKey = true;
			this.treeListItems.ParentFieldName = "ParentId";
			this.treeListItems.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.itemProductCompletion,
            this.itemSpinEdit,
            this.memoExEditComment,
            this.itemTextEdit});
			// 
			// colPersonName
			// 
			resources.ApplyResources(this.colPersonName, "colPersonName");
			this.colPersonName.ColumnEdit = this.itemTextEdit;
			this.colPersonName.FieldName = "PersonName";
			this.colPersonName.Name = "colPersonName";
			this.colPersonName.OptionsColumn.AllowMove = false;
			this.colPersonName.OptionsColumn.AllowSort = false;
			// 
			// itemTextEdit
			// 
			resources.ApplyResources(this.itemTextEdit, "itemTextEdit");
			this.itemTextEdit.Name = "itemTextEdit";
			// 
			// colItemProduct
			// 
			resources.ApplyResources(this.colItemProduct, "colItemProduct");
			this.colItemProduct.ColumnEdit = this.itemProductCompletion;
			this.colItemProduct.FieldName = "Product";
			this.colItemProduct.Name = "colItemProduct";
			this.colItemProduct.OptionsColumn.AllowMove = false;
			this.colItemProduct.OptionsColumn.AllowSort = false;
			// 
			// itemProductCompletion
			// 
			this.itemProductCompletion.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			resources.ApplyResources(this.itemProductCompletion, "itemProductCompletion");
			this.itemProductCompletion.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("itemProductCompletion.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("itemProductCompletion.Buttons1"))), resources.GetString("itemProductCompletion.Buttons2"), ((int)(resources.GetObject("itemProductCompletion.Buttons3"))), ((bool)(resources.GetObject("itemProductCompletion.Buttons4"))), ((bool)(resources.GetObject("itemProductCompletion.Buttons5"))), ((bool)(resources.GetObject("itemProductCompletion.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("itemProductCompletion.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("itemProductCompletion.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), treeListItems_itemProductCompletion_Appearance, resources.GetString("itemProductCompletion.Buttons9"), resources.GetObject("itemProductCompletion.Buttons10"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("itemProductCompletion.Buttons11"))), ((bool)(resources.GetObject("itemProductCompletion.Buttons12"))))});
			this.itemProductCompletion.Name = "itemProductCompletion";
			this.itemProductCompletion.ShowPopupShadow = false;
			this.itemProductCompletion.ShowFooter = true;
			this.itemProductCompletion.ImmediatePopup = true;
			this.itemProductCompletion.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			this.itemProductCompletion.ValidateOnEnterKey = true;
			this.itemProductCompletion.UpdateDisplayFilter += new Brarovo.UI.Common.UpdateDisplayFilterHandler(this.itemProductCompletion_UpdateDisplayFilter);
			// 
			// colItemAmount
			// 
			resources.ApplyResources(this.colItemAmount, "colItemAmount");
			this.colItemAmount.ColumnEdit = this.itemSpinEdit;
			this.colItemAmount.FieldName = "Amount";
			this.colItemAmount.Format.FormatString = "n3";
			this.colItemAmount.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.colItemAmount.Name = "colItemAmount";
			this.colItemAmount.OptionsColumn.AllowMove = false;
			this.colItemAmount.OptionsColumn.AllowSort = false;
			// 
			// itemSpinEdit
			// 
			resources.ApplyResources(this.itemSpinEdit, "itemSpinEdit");
			this.itemSpinEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.itemSpinEdit.DisplayFormat.FormatString = "n3";
			this.itemSpinEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.itemSpinEdit.EditFormat.FormatString = "n3";
			this.itemSpinEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.itemSpinEdit.Mask.EditMask = resources.GetString("itemSpinEdit.Mask.EditMask");
			this.itemSpinEdit.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("itemSpinEdit.Mask.UseMaskAsDisplayFormat")));
			this.itemSpinEdit.MaxValue = new decimal(new int[] {
            999999,
            0,
            0,
            196608});
			this.itemSpinEdit.Name = "itemSpinEdit";
			this.itemSpinEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.itemSpinEdit_EditValueChanging);
			// 
			// colComment
			// 
			resources.ApplyResources(this.colComment, "colComment");
			this.colComment.ColumnEdit = this.memoExEditComment;
			this.colComment.FieldName = "Comment";
			this.colComment.Name = "colComment";
			this.colComment.OptionsColumn.AllowMove = false;
			this.colComment.OptionsColumn.AllowSort = false;
			this.colComment.OptionsColumn.FixedWidth = true;
			// 
			// memoExEditComment
			// 
			this.memoExEditComment.AcceptsReturn = false;
			this.memoExEditComment.AcceptsTab = false;
			resources.ApplyResources(this.memoExEditComment, "memoExEditComment");
			this.memoExEditComment.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("memoExEditComment.Buttons"))))});
			this.memoExEditComment.CloseUpKey = new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.Return);
			this.memoExEditComment.Name = "memoExEditComment";
			this.memoExEditComment.ShowIcon = false;
			// 
			// colItemPrice
			// 
			resources.ApplyResources(this.colItemPrice, "colItemPrice");
			this.colItemPrice.FieldName = "PriceForView";
			this.colItemPrice.Format.FormatString = "n2";
			this.colItemPrice.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.colItemPrice.Name = "colItemPrice";
			this.colItemPrice.OptionsColumn.AllowEdit = false;
			this.colItemPrice.OptionsColumn.AllowFocus = false;
			this.colItemPrice.OptionsColumn.AllowMove = false;
			this.colItemPrice.OptionsColumn.AllowSort = false;
			this.colItemPrice.OptionsColumn.ReadOnly = true;
			// 
			// colItemSum
			// 
			resources.ApplyResources(this.colItemSum, "colItemSum");
			this.colItemSum.FieldName = "SumForView";
			this.colItemSum.Format.FormatString = "n2";
			this.colItemSum.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.colItemSum.Name = "colItemSum";
			this.colItemSum.OptionsColumn.AllowEdit = false;
			this.colItemSum.OptionsColumn.AllowFocus = false;
			this.colItemSum.OptionsColumn.AllowMove = false;
			this.colItemSum.OptionsColumn.ReadOnly = true;
			// 
			// itemRecordsBindingSource
			// 
			this.itemRecordsBindingSource.DataMember = "ItemRecords";
			this.itemRecordsBindingSource.DataSource = this.bindingSource;
			this.checkEditSplitBetweenPersons.CausesValidation = false;
			this.checkEditSplitBetweenPersons.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "SplitBetweenPersons", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.checkEditSplitBetweenPersons, "checkEditSplitBetweenPersons");
			this.checkEditSplitBetweenPersons.MenuManager = this.barManager;
			this.checkEditSplitBetweenPersons.Name = "checkEditSplitBetweenPersons";
			this.checkEditSplitBetweenPersons.Properties.Caption = resources.GetString("checkEditSplitBetweenPersons.Properties.Caption");
			this.checkEditSplitBetweenPersons.StyleController = this.layoutControlOrderItems;
			this.spinEditPersonsCount.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "PersonsCount", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.spinEditPersonsCount, "spinEditPersonsCount");
			this.spinEditPersonsCount.MenuManager = this.barManager;
			this.spinEditPersonsCount.Name = "spinEditPersonsCount";
			this.spinEditPersonsCount.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.spinEditPersonsCount.Properties.Mask.EditMask = resources.GetString("spinEditPersonsCount.Properties.Mask.EditMask");
			this.spinEditPersonsCount.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("spinEditPersonsCount.Properties.Mask.UseMaskAsDisplayFormat")));
			this.spinEditPersonsCount.Properties.MaxValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinEditPersonsCount.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spinEditPersonsCount.StyleController = this.layoutControlOrderItems;
			resources.ApplyResources(this.layoutControlGroupPersonsCountSplitBetweenPersons, "layoutControlGroupPersonsCountSplitBetweenPersons");
			this.layoutControlGroupPersonsCountSplitBetweenPersons.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroupPersonsCountSplitBetweenPersons.GroupBordersVisible = false;
			this.layoutControlGroupPersonsCountSplitBetweenPersons.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemPersonsCount,
            this.layoutControlItemSplitBetweenPersons,
            this.emptySpaceItem1,
            this.emptySpaceItem3,
            this.emptySpaceItem6,
            this.layoutControlItem28,
            this.layoutControlItemModifiers,
            this.layoutControlItemPlus,
            this.layoutControlItemMinus,
            this.layoutControlItemRemove});
			this.layoutControlGroupPersonsCountSplitBetweenPersons.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroupPersonsCountSplitBetweenPersons.Name = "layoutControlGroupPersonsCountSplitBetweenPersons";
			this.layoutControlGroupPersonsCountSplitBetweenPersons.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 1, 1);
			this.layoutControlGroupPersonsCountSplitBetweenPersons.Size = new System.Drawing.Size(474, 363);
			this.layoutControlGroupPersonsCountSplitBetweenPersons.TextVisible = false;
			// 
			// layoutControlItemPersonsCount
			// 
			this.layoutControlItemPersonsCount.Control = this.spinEditPersonsCount;
			resources.ApplyResources(this.layoutControlItemPersonsCount, "layoutControlItemPersonsCount");
			this.layoutControlItemPersonsCount.Location = new System.Drawing.Point(11, 0);
			this.layoutControlItemPersonsCount.Name = "layoutControlItemPersonsCount";
			this.layoutControlItemPersonsCount.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
			this.layoutControlItemPersonsCount.Size = new System.Drawing.Size(136, 24);
			this.layoutControlItemPersonsCount.TextSize = new System.Drawing.Size(83, 13);
			// 
			// layoutControlItemSplitBetweenPersons
			// 
			this.layoutControlItemSplitBetweenPersons.Control = this.checkEditSplitBetweenPersons;
			resources.ApplyResources(this.layoutControlItemSplitBetweenPersons, "layoutControlItemSplitBetweenPersons");
			this.layoutControlItemSplitBetweenPersons.Location = new System.Drawing.Point(159, 0);
			this.layoutControlItemSplitBetweenPersons.Name = "layoutControlItemSplitBetweenPersons";
			this.layoutControlItemSplitBetweenPersons.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
			this.layoutControlItemSplitBetweenPersons.Size = new System.Drawing.Size(257, 24);
			this.layoutControlItemSplitBetweenPersons.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemSplitBetweenPersons.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem1, "emptySpaceItem1");
			this.emptySpaceItem1.Location = new System.Drawing.Point(147, 0);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
			this.emptySpaceItem1.Size = new System.Drawing.Size(12, 24);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptySpaceItem3
			// 
			this.emptySpaceItem3.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem3, "emptySpaceItem3");
			this.emptySpaceItem3.Location = new System.Drawing.Point(416, 0);
			this.emptySpaceItem3.Name = "emptySpaceItem3";
			this.emptySpaceItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
			this.emptySpaceItem3.Size = new System.Drawing.Size(56, 24);
			this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptySpaceItem6
			// 
			this.emptySpaceItem6.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem6, "emptySpaceItem6");
			this.emptySpaceItem6.Location = new System.Drawing.Point(0, 0);
			this.emptySpaceItem6.Name = "emptySpaceItem6";
			this.emptySpaceItem6.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 2);
			this.emptySpaceItem6.Size = new System.Drawing.Size(11, 24);
			this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem28
			// 
			this.layoutControlItem28.Control = this.treeListItems;
			resources.ApplyResources(this.layoutControlItem28, "layoutControlItem28");
			this.layoutControlItem28.Location = new System.Drawing.Point(0, 24);
			this.layoutControlItem28.Name = "layoutControlItem28";
			this.layoutControlItem28.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 0);
			this.layoutControlItem28.Size = new System.Drawing.Size(472, 313);
			this.layoutControlItem28.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem28.TextVisible = false;
			// 
			// layoutControlItemModifiers
			// 
			this.layoutControlItemModifiers.Control = this.buttonModifers;
			resources.ApplyResources(this.layoutControlItemModifiers, "layoutControlItemModifiers");
			this.layoutControlItemModifiers.Location = new System.Drawing.Point(0, 337);
			this.layoutControlItemModifiers.Name = "layoutControlItemModifiers";
			this.layoutControlItemModifiers.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemModifiers.Size = new System.Drawing.Size(273, 24);
			this.layoutControlItemModifiers.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemModifiers.TextVisible = false;
			// 
			// layoutControlItemPlus
			// 
			this.layoutControlItemPlus.Control = this.buttonIncrease;
			resources.ApplyResources(this.layoutControlItemPlus, "layoutControlItemPlus");
			this.layoutControlItemPlus.Location = new System.Drawing.Point(273, 337);
			this.layoutControlItemPlus.Name = "layoutControlItemPlus";
			this.layoutControlItemPlus.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemPlus.Size = new System.Drawing.Size(66, 24);
			this.layoutControlItemPlus.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemPlus.TextVisible = false;
			// 
			// layoutControlItemMinus
			// 
			this.layoutControlItemMinus.Control = this.buttonDecrease;
			resources.ApplyResources(this.layoutControlItemMinus, "layoutControlItemMinus");
			this.layoutControlItemMinus.Location = new System.Drawing.Point(339, 337);
			this.layoutControlItemMinus.Name = "layoutControlItemMinus";
			this.layoutControlItemMinus.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemMinus.Size = new System.Drawing.Size(64, 24);
			this.layoutControlItemMinus.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemMinus.TextVisible = false;
			// 
			// layoutControlItemRemove
			// 
			this.layoutControlItemRemove.Control = this.buttonDeleteItem;
			resources.ApplyResources(this.layoutControlItemRemove, "layoutControlItemRemove");
			this.layoutControlItemRemove.Location = new System.Drawing.Point(403, 337);
			this.layoutControlItemRemove.Name = "layoutControlItemRemove";
			this.layoutControlItemRemove.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 1, 1);
			this.layoutControlItemRemove.Size = new System.Drawing.Size(69, 24);
			this.layoutControlItemRemove.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemRemove.TextVisible = false;
			// 
			// layoutControlGroup3
			// 
			resources.ApplyResources(this.layoutControlGroup3, "layoutControlGroup3");
			this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroup3.GroupBordersVisible = false;
			this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem23,
            this.layoutControlItem29,
            this.layoutControlItem35,
            this.layoutControlItem44,
            this.layoutControlItem36});
			this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroup3.Name = "layoutControlGroup3";
			this.layoutControlGroup3.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
			this.layoutControlGroup3.Size = new System.Drawing.Size(940, 599);
			this.layoutControlGroup3.TextVisible = false;
			// 
			// layoutControlItem23
			// 
			this.layoutControlItem23.Control = this.groupControlClient;
			resources.ApplyResources(this.layoutControlItem23, "layoutControlItem23");
			this.layoutControlItem23.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem23.MaxSize = new System.Drawing.Size(0, 204);
			this.layoutControlItem23.MinSize = new System.Drawing.Size(304, 204);
			this.layoutControlItem23.Name = "layoutControlItem23";
			this.layoutControlItem23.Size = new System.Drawing.Size(482, 204);
			this.layoutControlItem23.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem23.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem23.TextVisible = false;
			// 
			// layoutControlItem29
			// 
			this.layoutControlItem29.Control = this.groupControlItems;
			resources.ApplyResources(this.layoutControlItem29, "layoutControlItem29");
			this.layoutControlItem29.Location = new System.Drawing.Point(0, 204);
			this.layoutControlItem29.Name = "layoutControlItem29";
			this.layoutControlItem29.Size = new System.Drawing.Size(482, 389);
			this.layoutControlItem29.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem29.TextVisible = false;
			// 
			// layoutControlItem35
			// 
			this.layoutControlItem35.Control = this.groupDelivery;
			resources.ApplyResources(this.layoutControlItem35, "layoutControlItem35");
			this.layoutControlItem35.Location = new System.Drawing.Point(482, 0);
			this.layoutControlItem35.MaxSize = new System.Drawing.Size(0, 204);
			this.layoutControlItem35.MinSize = new System.Drawing.Size(104, 204);
			this.layoutControlItem35.Name = "layoutControlItem35";
			this.layoutControlItem35.Size = new System.Drawing.Size(452, 204);
			this.layoutControlItem35.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem35.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem35.TextVisible = false;
			// 
			// layoutControlItem44
			// 
			this.layoutControlItem44.Control = this.loyaltySuggestionsGroupBox;
			resources.ApplyResources(this.layoutControlItem44, "layoutControlItem44");
			this.layoutControlItem44.Location = new System.Drawing.Point(482, 204);
			this.layoutControlItem44.Name = "layoutControlItem44";
			this.layoutControlItem44.Size = new System.Drawing.Size(194, 389);
			this.layoutControlItem44.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem44.TextVisible = false;
			// 
			// layoutControlItem36
			// 
			this.layoutControlItem36.Control = this.groupPaymentDiscount;
			resources.ApplyResources(this.layoutControlItem36, "layoutControlItem36");
			this.layoutControlItem36.Location = new System.Drawing.Point(676, 204);
			this.layoutControlItem36.Name = "layoutControlItem36";
			this.layoutControlItem36.Size = new System.Drawing.Size(258, 389);
		}
		#endregion
	}
}
