using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;

namespace Brarovo.Plugin.Delivery
{
    partial class DeliveryOrderEditControl
    {
        void InitializeComponentPart5()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryOrderEditControl));
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject5 = new DevExpress.Utils.SerializableAppearanceObject();
			this.pictureConflict.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
			this.pictureConflict.Properties.ZoomAccelerationFactor = 1F;
			this.pictureConflict.StyleController = this.layoutConflictControl;
			this.labelConflictError.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelConflictError.Appearance.BackColor")));
			this.labelConflictError.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelConflictError.Appearance.Font")));
			this.labelConflictError.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelConflictError.Appearance.ForeColor")));
			this.labelConflictError.Appearance.Options.UseBackColor = true;
			this.labelConflictError.Appearance.Options.UseFont = true;
			this.labelConflictError.Appearance.Options.UseForeColor = true;
			resources.ApplyResources(this.labelConflictError, "labelConflictError");
			this.labelConflictError.Name = "labelConflictError";
			this.labelConflictError.StyleController = this.layoutConflictControl;
			resources.ApplyResources(this.buttonSwitchBetweenDraftAndOrder, "buttonSwitchBetweenDraftAndOrder");
			this.buttonSwitchBetweenDraftAndOrder.Image = Brarovo.Plugin.Delivery.Properties.Resources.ArrowReturnRight;
			this.buttonSwitchBetweenDraftAndOrder.Name = "buttonSwitchBetweenDraftAndOrder";
			this.buttonSwitchBetweenDraftAndOrder.StyleController = this.layoutConflictControl;
			this.labelInstructions.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelInstructions.Appearance.BackColor")));
			this.labelInstructions.Appearance.Options.UseBackColor = true;
			this.labelInstructions.Appearance.Options.UseTextOptions = true;
			this.labelInstructions.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			resources.ApplyResources(this.labelInstructions, "labelInstructions");
			this.labelInstructions.Name = "labelInstructions";
			this.labelInstructions.StyleController = this.layoutConflictControl;
			resources.ApplyResources(this.buttonDeleteDraft, "buttonDeleteDraft");
			this.buttonDeleteDraft.Image = Brarovo.Plugin.Delivery.Properties.Resources._1385_Disable_24x24_72;
			this.buttonDeleteDraft.Name = "buttonDeleteDraft";
			this.buttonDeleteDraft.StyleController = this.layoutConflictControl;
			resources.ApplyResources(this.layoutGroupConflict, "layoutGroupConflict");
			this.layoutGroupConflict.GroupBordersVisible = false;
			this.layoutGroupConflict.Items.AddRange(new BaseLayoutItem[] {
            this.layoutControlItem12,
            this.layoutControlItem9,
			this.layoutItemConflictInstructions,
            this.layoutControlItem11,
            this.emptySpaceItem4,
            this.layoutControlItem18});
			this.layoutGroupConflict.Location = new System.Drawing.Point(0, 0);
			this.layoutGroupConflict.Name = "layoutGroupConflict";
			this.layoutGroupConflict.Size = new System.Drawing.Size(1284, 91);
			this.layoutGroupConflict.TextVisible = false;
			this.layoutControlItem12.Control = this.labelConflictError;
			resources.ApplyResources(this.layoutControlItem12, "layoutControlItem12");
			this.layoutControlItem12.Location = new System.Drawing.Point(36, 0);
			this.layoutControlItem12.Name = "layoutControlItem12";
			this.layoutControlItem12.Size = new System.Drawing.Size(724, 27);
			this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem12.TextVisible = false;
			this.layoutControlItem9.Control = this.buttonSwitchBetweenDraftAndOrder;
			resources.ApplyResources(this.layoutControlItem9, "layoutControlItem9");
			this.layoutControlItem9.FillControlToClientArea = false;
			this.layoutControlItem9.Location = new System.Drawing.Point(1117, 0);
			this.layoutControlItem9.MaxSize = new System.Drawing.Size(167, 43);
			this.layoutControlItem9.MinSize = new System.Drawing.Size(167, 39);
			this.layoutControlItem9.Name = "layoutControlItem9";
			this.layoutControlItem9.Size = new System.Drawing.Size(167, 39);
			this.layoutControlItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem9.TextVisible = false;
			this.layoutItemConflictInstructions.Control = this.labelInstructions;
			resources.ApplyResources(this.layoutItemConflictInstructions, "layoutItemConflictInstructions");
			this.layoutItemConflictInstructions.Location = new System.Drawing.Point(36, 27);
			this.layoutItemConflictInstructions.Name = "layoutItemConflictInstructions";
			this.layoutItemConflictInstructions.Size = new System.Drawing.Size(724, 64);
			this.layoutItemConflictInstructions.TextSize = new System.Drawing.Size(0, 0);
			this.layoutItemConflictInstructions.TextVisible = false;
			this.layoutControlItem11.Control = this.buttonDeleteDraft;
			resources.ApplyResources(this.layoutControlItem11, "layoutControlItem11");
			this.layoutControlItem11.FillControlToClientArea = false;
			this.layoutControlItem11.Location = new System.Drawing.Point(1117, 39);
			this.layoutControlItem11.MaxSize = new System.Drawing.Size(167, 52);
			this.layoutControlItem11.MinSize = new System.Drawing.Size(167, 52);
			this.layoutControlItem11.Name = "layoutControlItem11";
			this.layoutControlItem11.Size = new System.Drawing.Size(167, 52);
			this.layoutControlItem11.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem11.TextVisible = false;
			this.emptySpaceItem4.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem4, "emptySpaceItem4");
			this.emptySpaceItem4.Location = new System.Drawing.Point(760, 0);
			this.emptySpaceItem4.Name = "emptySpaceItem4";
			this.emptySpaceItem4.Size = new System.Drawing.Size(357, 91);
			this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem18.Control = this.pictureConflict;
			resources.ApplyResources(this.layoutControlItem18, "layoutControlItem18");
			this.layoutControlItem18.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem18.MinSize = new System.Drawing.Size(31, 31);
			this.layoutControlItem18.Name = "layoutControlItem18";
			this.layoutControlItem18.Size = new System.Drawing.Size(36, 91);
			this.layoutControlItem18.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.layoutControlItem18.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem18.TextVisible = false;
			this.layoutControlHeader.Appearance.DisabledLayoutGroupCaption.ForeColor = ((System.Drawing.Color)(resources.GetObject("layoutControlHeader.Appearance.DisabledLayoutGroupCaption.ForeColor")));
			this.layoutControlHeader.Appearance.DisabledLayoutGroupCaption.Options.UseForeColor = true;
			this.layoutControlHeader.Controls.Add(this.brarovoCompletionCourier);
			this.layoutControlHeader.Controls.Add(this.brarovoPbxControl1);
			this.layoutControlHeader.Controls.Add(this.buttonDeliveryProblem);
			this.layoutControlHeader.Controls.Add(this.buttonCallToCourier);
			this.layoutControlHeader.Controls.Add(this.brarovoCompletionDeliveryOperator);
			this.layoutControlHeader.Controls.Add(this.brarovoCompletionConception);
			this.layoutControlHeader.Controls.Add(this.labelDeliveryNumber);
			this.layoutControlHeader.Controls.Add(this.labelDeliveryStatus);
			this.layoutControlHeader.Controls.Add(this.memoEditDeliveryHistory);
			this.layoutControlHeader.Controls.Add(this.lookUpEditDeliveryTerminal);
			this.layoutControlHeader.Controls.Add(this.brarovoCompletionOrderType);
			this.layoutControlHeader.Controls.Add(this.memoEditEsc);
			resources.ApplyResources(this.layoutControlHeader, "layoutControlHeader");
			this.layoutControlHeader.Name = "layoutControlHeader";
			this.layoutControlHeader.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2438, 387, 545, 556);
            this.layoutControlHeader.Root = this.layoutGroupHeader;
			this.brarovoCompletionCourier.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "Courier", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.brarovoCompletionCourier.EnterMoveNextControl = true;
			resources.ApplyResources(this.brarovoCompletionCourier, "brarovoCompletionCourier");
			this.brarovoCompletionCourier.Name = "brarovoCompletionCourier";
			this.brarovoCompletionCourier.Properties.AddIfNotExists = false;
			this.brarovoCompletionCourier.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			this.brarovoCompletionCourier.Properties.Appearance.Options.UseFont = true;
			this.brarovoCompletionCourier.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons1"))), resources.GetString("brarovoCompletionCourier.Properties.Buttons2"), ((int)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons5"))), ((bool)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("brarovoCompletionCourier.Properties.Buttons9"), ((object)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons10"))), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons11"))), ((bool)(resources.GetObject("brarovoCompletionCourier.Properties.Buttons12"))))});
			this.brarovoCompletionCourier.Properties.CurrentObject = null;
			this.brarovoCompletionCourier.Properties.DataModel = null;
			this.brarovoCompletionCourier.Properties.DropDownRows = 13;
			this.brarovoCompletionCourier.Properties.ExactNameDeletedITemsShow = true;
			this.brarovoCompletionCourier.Properties.FirstColumnWidth = 20;
			this.brarovoCompletionCourier.Properties.HotTrackItems = false;
			this.brarovoCompletionCourier.Properties.ImmediatePopup = true;
			this.brarovoCompletionCourier.Properties.NullText = resources.GetString("brarovoCompletionCourier.Properties.NullText");
			this.brarovoCompletionCourier.Properties.ShowAddButton = false;
			this.brarovoCompletionCourier.Properties.ShowEditButton = true;
			this.brarovoCompletionCourier.Properties.ShowFooter = false;
			this.brarovoCompletionCourier.Properties.ShowPopupShadow = false;
			this.brarovoCompletionCourier.Properties.SortData = true;
			this.brarovoCompletionCourier.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			this.brarovoCompletionCourier.Properties.ValidateOnEnterKey = true;
			this.brarovoCompletionCourier.StyleController = this.layoutControlHeader;
			this.toolTipController.SetAllowHtmlText(this.brarovoPbxControl1, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("brarovoPbxControl1.AllowHtmlText"))));
			this.brarovoPbxControl1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("brarovoPbxControl1.Appearance.BackColor")));
			this.brarovoPbxControl1.Appearance.Options.UseBackColor = true;
			resources.ApplyResources(this.brarovoPbxControl1, "brarovoPbxControl1");
			this.brarovoPbxControl1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
			this.brarovoPbxControl1.LookAndFeel.UseDefaultLookAndFeel = false;
			this.brarovoPbxControl1.Name = "brarovoPbxControl1";
			resources.ApplyResources(this.buttonDeliveryProblem, "buttonDeliveryProblem");
			this.buttonDeliveryProblem.Name = "buttonDeliveryProblem";
			this.buttonDeliveryProblem.StyleController = this.layoutControlHeader;
			resources.ApplyResources(this.buttonCallToCourier, "buttonCallToCourier");
			this.buttonCallToCourier.Name = "buttonCallToCourier";
			this.buttonCallToCourier.StyleController = this.layoutControlHeader;
			this.brarovoCompletionDeliveryOperator.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "DeliveryOperator", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.brarovoCompletionDeliveryOperator.EnterMoveNextControl = true;
			resources.ApplyResources(this.brarovoCompletionDeliveryOperator, "brarovoCompletionDeliveryOperator");
			this.brarovoCompletionDeliveryOperator.Name = "brarovoCompletionDeliveryOperator";
			this.brarovoCompletionDeliveryOperator.Properties.AddIfNotExists = false;
			this.brarovoCompletionDeliveryOperator.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Appearance.Font")));
			this.brarovoCompletionDeliveryOperator.Properties.Appearance.Options.UseFont = true;
			this.brarovoCompletionDeliveryOperator.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons1"))), resources.GetString("brarovoCompletionDeliveryOperator.Properties.Buttons2"), ((int)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons5"))), ((bool)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, resources.GetString("brarovoCompletionDeliveryOperator.Properties.Buttons9"), ((object)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons10"))), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons11"))), ((bool)(resources.GetObject("brarovoCompletionDeliveryOperator.Properties.Buttons12"))))});
			this.brarovoCompletionDeliveryOperator.Properties.CurrentObject = null;
			this.brarovoCompletionDeliveryOperator.Properties.DataModel = null;
			this.brarovoCompletionDeliveryOperator.Properties.ExactNameDeletedITemsShow = true;
			this.brarovoCompletionDeliveryOperator.Properties.FirstColumnWidth = 20;
			this.brarovoCompletionDeliveryOperator.Properties.NullText = resources.GetString("brarovoCompletionDeliveryOperator.Properties.NullText");
			this.brarovoCompletionDeliveryOperator.Properties.ShowAddButton = true;
			this.brarovoCompletionDeliveryOperator.Properties.ShowEditButton = true;
			this.brarovoCompletionDeliveryOperator.Properties.SortData = true;
			this.brarovoCompletionDeliveryOperator.StyleController = this.layoutControlHeader;
			this.brarovoCompletionConception.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "Conception", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.brarovoCompletionConception.EnterMoveNextControl = true;
			resources.ApplyResources(this.brarovoCompletionConception, "brarovoCompletionConception");
			this.brarovoCompletionConception.Name = "brarovoCompletionConception";
			this.brarovoCompletionConception.Properties.AddIfNotExists = false;
			this.brarovoCompletionConception.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			this.brarovoCompletionConception.Properties.Appearance.Options.UseFont = true;
			this.brarovoCompletionConception.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionConception.Properties.Buttons")))),
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionConception.Properties.Buttons1"))), resources.GetString("brarovoCompletionConception.Properties.Buttons2"), ((int)(resources.GetObject("brarovoCompletionConception.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoCompletionConception.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoCompletionConception.Properties.Buttons5"))), ((bool)(resources.GetObject("brarovoCompletionConception.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoCompletionConception.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("brarovoCompletionConception.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject3, resources.GetString("brarovoCompletionConception.Properties.Buttons9"), ((object)(resources.GetObject("brarovoCompletionConception.Properties.Buttons10"))), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoCompletionConception.Properties.Buttons11"))), ((bool)(resources.GetObject("brarovoCompletionConception.Properties.Buttons12"))))});

			this.brarovoCompletionConception.Properties.CurrentObject = null;
			this.brarovoCompletionConception.Properties.DataModel = null;
			this.brarovoCompletionConception.Properties.DropDownRows = 13;
			this.brarovoCompletionConception.Properties.ExactNameDeletedITemsShow = true;
			this.brarovoCompletionConception.Properties.FirstColumnWidth = 20;
			this.brarovoCompletionConception.Properties.HotTrackItems = false;
			this.brarovoCompletionConception.Properties.ImmediatePopup = true;
			this.brarovoCompletionConception.Properties.NullText = resources.GetString("brarovoCompletionConception.Properties.NullText");
			this.brarovoCompletionConception.Properties.ShowAddButton = true;
			this.brarovoCompletionConception.Properties.ShowEditButton = true;
			this.brarovoCompletionConception.Properties.ShowFooter = false;
			this.brarovoCompletionConception.Properties.ShowHeader = false;
			this.brarovoCompletionConception.Properties.ShowPopupShadow = false;
			this.brarovoCompletionConception.Properties.SortData = true;
			this.brarovoCompletionConception.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
			this.brarovoCompletionConception.Properties.ValidateOnEnterKey = true;
			this.brarovoCompletionConception.StyleController = this.layoutControlHeader;
			this.labelDeliveryNumber.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelDeliveryNumber.Appearance.BackColor")));
			this.labelDeliveryNumber.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelDeliveryNumber.Appearance.Font")));
			this.labelDeliveryNumber.Appearance.Options.UseBackColor = true;
			this.labelDeliveryNumber.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.labelDeliveryNumber, "labelDeliveryNumber");
			this.labelDeliveryNumber.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DeliveryNumberWithSourceKey", true));
			this.labelDeliveryNumber.Name = "labelDeliveryNumber";
			this.labelDeliveryNumber.StyleController = this.layoutControlHeader;
			this.labelDeliveryStatus.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelDeliveryStatus.Appearance.Font")));
			this.labelDeliveryStatus.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.labelDeliveryStatus, "labelDeliveryStatus");
			this.labelDeliveryStatus.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DeliveryDisplayStatus", true));
			this.labelDeliveryStatus.Name = "labelDeliveryStatus";
			this.labelDeliveryStatus.StyleController = this.layoutControlHeader;
			this.memoEditDeliveryHistory.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DeliveryHistory", true));
			resources.ApplyResources(this.memoEditDeliveryHistory, "memoEditDeliveryHistory");
			this.memoEditDeliveryHistory.Name = "memoEditDeliveryHistory";
			this.memoEditDeliveryHistory.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("memoEditDeliveryHistory.Properties.Appearance.Font")));
			this.memoEditDeliveryHistory.Properties.Appearance.Options.UseFont = true;
			this.memoEditDeliveryHistory.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
			this.memoEditDeliveryHistory.Properties.ReadOnly = true;
			this.memoEditDeliveryHistory.StyleController = this.layoutControlHeader;
			this.memoEditDeliveryHistory.TabStop = false;
			this.lookUpEditDeliveryTerminal.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "DeliveryTerminal", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			resources.ApplyResources(this.lookUpEditDeliveryTerminal, "lookUpEditDeliveryTerminal");
			this.lookUpEditDeliveryTerminal.Name = "lookUpEditDeliveryTerminal";
			this.lookUpEditDeliveryTerminal.Properties.Appearance.Options.UseFont = true;
			this.lookUpEditDeliveryTerminal.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons"))), ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons1"))), ((int)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons2"))), ((bool)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons3"))), ((bool)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons4"))), ((bool)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject4, ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons8"))), ((object)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons9"))), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons10"))), ((bool)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Buttons11"))))});
			this.lookUpEditDeliveryTerminal.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns"))), ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns1"))), ((int)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns2"))), ((DevExpress.Utils.FormatType)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns3"))), ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns4"))), ((bool)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns5"))), ((DevExpress.Utils.HorzAlignment)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns6")))),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns7"))), ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns8")))),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns9"))), ((string)(resources.GetObject("lookUpEditDeliveryTerminal.Properties.Columns10"))))});
			this.lookUpEditDeliveryTerminal.Properties.DataModel = null;
			this.lookUpEditDeliveryTerminal.Properties.DataSource = this.availableDeliveryTerminalsBindingSource;
			this.lookUpEditDeliveryTerminal.Properties.DisplayMember = "DisplayName";
			this.lookUpEditDeliveryTerminal.Properties.NullText = resources.GetString("lookUpEditDeliveryTerminal.Properties.NullText");
			this.lookUpEditDeliveryTerminal.Properties.ReadOnly = false;
			this.lookUpEditDeliveryTerminal.StyleController = this.layoutControlHeader;
			this.lookUpEditDeliveryTerminal.ToolTipController = this.toolTipController.DefaultController;
			this.availableDeliveryTerminalsBindingSource.DataMember = "AvailableDeliveryTerminals";
			this.availableDeliveryTerminalsBindingSource.DataSource = this.bindingSource;
			this.brarovoCompletionOrderType.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.bindingSource, "OrderType", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.brarovoCompletionOrderType.EnterMoveNextControl = true;
			resources.ApplyResources(this.brarovoCompletionOrderType, "brarovoCompletionOrderType");
			this.brarovoCompletionOrderType.MenuManager = this.barManager;
			this.brarovoCompletionOrderType.Name = "brarovoCompletionOrderType";
			this.brarovoCompletionOrderType.Properties.AddIfNotExists = false;

			this.brarovoCompletionOrderType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons")))),
			new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons1"))), resources.GetString("brarovoCompletionOrderType.Properties.Buttons2"), ((int)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons3"))), ((bool)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons4"))), ((bool)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons5"))), ((bool)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons6"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons7"))), ((System.Drawing.Image)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons8"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject5, resources.GetString("brarovoCompletionOrderType.Properties.Buttons9"), ((object)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons10"))), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons11"))), ((bool)(resources.GetObject("brarovoCompletionOrderType.Properties.Buttons12"))))});

			this.brarovoCompletionOrderType.Properties.CurrentObject = null;
			this.brarovoCompletionOrderType.Properties.DataModel = null;
			this.brarovoCompletionOrderType.Properties.ExactNameDeletedITemsShow = true;
			this.brarovoCompletionOrderType.Properties.FirstColumnWidth = 20;
			this.brarovoCompletionOrderType.Properties.NullText = resources.GetString("brarovoCompletionOrderType.Properties.NullText");
			this.brarovoCompletionOrderType.Properties.PopupSizeable = false;
			this.brarovoCompletionOrderType.Properties.ShowAddButton = true;
			this.brarovoCompletionOrderType.Properties.ShowEditButton = true;
			this.brarovoCompletionOrderType.Properties.SortData = true;
			this.brarovoCompletionOrderType.StyleController = this.layoutControlHeader;
			this.brarovoCompletionOrderType.ToolTipController = this.toolTipController.DefaultController;
			this.brarovoCompletionOrderType.EditValueChanging += this.brarovoCompletionOrderType_EditValueChanging;
			resources.ApplyResources(this.memoEditEsc, "memoEditEsc");
			this.memoEditEsc.MenuManager = this.barManager;
			this.memoEditEsc.Name = "memoEditEsc";
			this.memoEditEsc.StyleController = this.layoutControlHeader;
			resources.ApplyResources(this.layoutGroupHeader, "layoutGroupHeader");
			this.layoutGroupHeader.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemStatus,
            this.layoutControlItemDeliveryNumber,
            this.layoutControlItem2,
            this.layoutControlItemHistoryMemoEdit,
            this.layoutControlItemOrderType,
            this.simpleLabelItem1,
            this.layoutControlItemDeliveryOperator,
            this.layoutControlItem22,
            this.layoutControlItem24,
            this.layoutControlItem31,
            this.layoutControlItem5,
            this.layoutControlItemCourier, 
			this.layoutControlItemEsc});
			this.layoutGroupHeader.Location = new System.Drawing.Point(0, 0);
			this.layoutGroupHeader.Name = "Root";
			this.layoutGroupHeader.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 0, 0);
            this.layoutGroupHeader.Size = new System.Drawing.Size(1271, 109);
			this.layoutGroupHeader.TextVisible = false;
            this.layoutControlItemStatus.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemStatus.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItemStatus.Control = this.labelDeliveryStatus;
			resources.ApplyResources(this.layoutControlItemStatus, "layoutControlItemStatus");
			this.layoutControlItemStatus.Location = new System.Drawing.Point(109, 0);
			this.layoutControlItemStatus.Name = "layoutControlItemStatus";
			this.layoutControlItemStatus.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 11, 2);
			this.layoutControlItemStatus.Size = new System.Drawing.Size(171, 27);
			this.layoutControlItemStatus.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.layoutControlItemStatus.TextSize = new System.Drawing.Size(40, 13);
			this.layoutControlItemStatus.TextToControlDistance = 5;
			this.layoutControlItemDeliveryNumber.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemDeliveryNumber.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItemDeliveryNumber.Control = this.labelDeliveryNumber;
			resources.ApplyResources(this.layoutControlItemDeliveryNumber, "layoutControlItemDeliveryNumber");
			this.layoutControlItemDeliveryNumber.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItemDeliveryNumber.Name = "layoutControlItemDeliveryNumber";
			this.layoutControlItemDeliveryNumber.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 11, 2);
			this.layoutControlItemDeliveryNumber.ShowInCustomizationForm = false;
			this.layoutControlItemDeliveryNumber.Size = new System.Drawing.Size(109, 27);
			this.layoutControlItemDeliveryNumber.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.layoutControlItemDeliveryNumber.TextSize = new System.Drawing.Size(13, 13);
			this.layoutControlItemDeliveryNumber.TextToControlDistance = 5;
			this.layoutControlItem2.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItem2.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItem2.Control = this.brarovoCompletionConception;
			resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 27);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Size = new System.Drawing.Size(280, 24);
			this.layoutControlItem2.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItem2.TextSize = new System.Drawing.Size(82, 13);
			this.layoutControlItem2.TextToControlDistance = 5;
			this.layoutControlItemHistoryMemoEdit.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemHistoryMemoEdit.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItemHistoryMemoEdit.Control = this.memoEditDeliveryHistory;
			resources.ApplyResources(this.layoutControlItemHistoryMemoEdit, "layoutControlItemHistoryMemoEdit");
			this.layoutControlItemHistoryMemoEdit.Location = new System.Drawing.Point(940, 19);
			this.layoutControlItemHistoryMemoEdit.Name = "layoutControlItemHistoryMemoEdit";
			this.layoutControlItemHistoryMemoEdit.Size = new System.Drawing.Size(323, 88);
			this.layoutControlItemHistoryMemoEdit.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItemHistoryMemoEdit.TextVisible = false;
			this.layoutControlItemOrderType.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemOrderType.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItemOrderType.Control = this.brarovoCompletionOrderType;
			resources.ApplyResources(this.layoutControlItemOrderType, "layoutControlItemOrderType");
			this.layoutControlItemOrderType.Location = new System.Drawing.Point(0, 51);
			this.layoutControlItemOrderType.Name = "layoutControlItemOrderType";
			this.layoutControlItemOrderType.Size = new System.Drawing.Size(280, 56);
			this.layoutControlItemOrderType.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemOrderType.TextSize = new System.Drawing.Size(82, 13);
			this.layoutControlItemOrderType.TextToControlDistance = 5;
			this.simpleLabelItem1.AllowHotTrack = false;
			resources.ApplyResources(this.simpleLabelItem1, "simpleLabelItem1");
			this.simpleLabelItem1.Location = new System.Drawing.Point(940, 0);
			this.simpleLabelItem1.Name = "simpleLabelItem1";
			this.simpleLabelItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(9, 2, 3, 3);
			this.simpleLabelItem1.Size = new System.Drawing.Size(323, 19);
			this.simpleLabelItem1.TextSize = new System.Drawing.Size(54, 13);
			this.layoutControlItemDeliveryOperator.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemDeliveryOperator.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
			this.layoutControlItemDeliveryOperator.Control = this.brarovoCompletionDeliveryOperator;
			resources.ApplyResources(this.layoutControlItemDeliveryOperator, "layoutControlItemDeliveryOperator");
			this.layoutControlItemDeliveryOperator.Location = new System.Drawing.Point(280, 0);
			this.layoutControlItemDeliveryOperator.Name = "layoutControlItemDeliveryOperator";
			this.layoutControlItemDeliveryOperator.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 11, 2);
			this.layoutControlItemDeliveryOperator.Size = new System.Drawing.Size(310, 35);
			this.layoutControlItemDeliveryOperator.TextSize = new System.Drawing.Size(54, 13);
			this.layoutControlItem22.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItem22.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItem22.Control = this.lookUpEditDeliveryTerminal;
			resources.ApplyResources(this.layoutControlItem22, "layoutControlItem22");
			this.layoutControlItem22.Location = new System.Drawing.Point(280, 35);
			this.layoutControlItem22.Name = "layoutControlItem22";
			this.layoutControlItem22.Size = new System.Drawing.Size(486, 24);
			this.layoutControlItem22.TextSize = new System.Drawing.Size(54, 13);
            this.layoutControlItem24.Control = this.buttonDeliveryProblem;
			resources.ApplyResources(this.layoutControlItem24, "layoutControlItem24");
			this.layoutControlItem24.Location = new System.Drawing.Point(590, 0);
			this.layoutControlItem24.Name = "layoutControlItem24";
			this.layoutControlItem24.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 11, 2);
			this.layoutControlItem24.Size = new System.Drawing.Size(176, 35);
			this.layoutControlItem24.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem24.TextVisible = false;
            this.layoutControlItem31.Control = this.buttonCallToCourier;
			resources.ApplyResources(this.layoutControlItem31, "layoutControlItem31");
			this.layoutControlItem31.Location = new System.Drawing.Point(590, 59);
			this.layoutControlItem31.Name = "layoutControlItem31";
			this.layoutControlItem31.Size = new System.Drawing.Size(176, 48);
			this.layoutControlItem31.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem31.TextVisible = false;
            this.layoutControlItem5.Control = this.brarovoPbxControl1;
			this.layoutControlItem5.ControlAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			resources.ApplyResources(this.layoutControlItem5, "layoutControlItem5");
			this.layoutControlItem5.Location = new System.Drawing.Point(766, 0);
			this.layoutControlItem5.Name = "layoutControlItem5";
			this.layoutControlItem5.Size = new System.Drawing.Size(174, 107);
			this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem5.TextVisible = false;
			this.layoutControlItemCourier.AppearanceItemCaption.Options.UseTextOptions = true;
			this.layoutControlItemCourier.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItemCourier.Control = this.brarovoCompletionCourier;
			resources.ApplyResources(this.layoutControlItemCourier, "layoutControlItemCourier");
			this.layoutControlItemCourier.Location = new System.Drawing.Point(280, 59);
			this.layoutControlItemCourier.Name = "layoutControlItemCourier";
			this.layoutControlItemCourier.Size = new System.Drawing.Size(310, 24);
			this.layoutControlItemCourier.TextSize = new System.Drawing.Size(54, 13);
            this.layoutControlItemEsc.Control = this.memoEditEsc;
			resources.ApplyResources(this.layoutControlItemEsc, "layoutControlItemEsc");
			this.layoutControlItemEsc.Location = new System.Drawing.Point(280, 83);
			this.layoutControlItemEsc.Name = "layoutControlItemEsc";
			this.layoutControlItemEsc.Size = new System.Drawing.Size(310, 24);
			this.layoutControlItemEsc.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.AutoSize;
			this.layoutControlItemEsc.TextSize = new System.Drawing.Size(54, 20);
			this.layoutControlItemEsc.TextToControlDistance = 5;
		    this.layoutControlItemEsc.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
			// customerEmailsBindingSource
			this.customerEmailsBindingSource.DataMember = "CustomerEmails";
			this.customerEmailsBindingSource.DataSource = this.bindingSource;
		
			this.layoutControlItem48.Control = this.buttonAdditionalInfo;
			resources.ApplyResources(this.layoutControlItem48, "layoutControlItem48");
			this.layoutControlItem48.Location = new System.Drawing.Point(324, 50);
			this.layoutControlItem48.Name = "layoutControlItem48";
			this.layoutControlItem48.Size = new System.Drawing.Size(166, 26);
			this.layoutControlItem48.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem48.TextVisible = false;
		
			this.layoutControlItem21.Control = this.buttonModifers;
			resources.ApplyResources(this.layoutControlItem21, "layoutControlItem21");
			this.layoutControlItem21.Location = new System.Drawing.Point(0, 33);
			this.layoutControlItem21.Name = "layoutControlItem21";
			this.layoutControlItem21.Size = new System.Drawing.Size(335, 33);
			this.layoutControlItem21.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem21.TextVisible = false;
			this.deliveryTerminalsBindingSource.DataMember = "DeliveryTerminals";
			this.deliveryTerminalsBindingSource.DataSource = this.bindingSource;
			this.errorProvider.ContainerControl = this;
			this.errorProvider.DataSource = this.bindingSource;
			this.popupMenuTreeList.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barItemModifers),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItemIncreaseAmount),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItemDescreaseAmount),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItemDelete)});
			this.popupMenuTreeList.Manager = this.barManager;
			this.popupMenuTreeList.Name = "popupMenuTreeList";
			// emptySpaceItem14
			this.emptySpaceItem14.AllowHotTrack = false;
			resources.ApplyResources(this.emptySpaceItem14, "emptySpaceItem14");
			this.emptySpaceItem14.Location = new System.Drawing.Point(0, 154);
			this.emptySpaceItem14.Name = "emptySpaceItem14";
			this.emptySpaceItem14.Size = new System.Drawing.Size(411, 20);
			this.emptySpaceItem14.TextSize = new System.Drawing.Size(0, 0);
			this.popupMenuCombos.Manager = this.barManager;
			this.popupMenuCombos.Name = "popupMenuCombos";
			// DeliveryOrderEditControl
			this.toolTipController.SetAllowHtmlText(this, ((DevExpress.Utils.DefaultBoolean)(resources.GetObject("$this.AllowHtmlText"))));
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelOrder);
			this.Controls.Add(this.panelFooter);
			this.Controls.Add(this.panelHeader);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "DeliveryOrderEditControl";
			((System.ComponentModel.ISupportInitialize)(this.groupControlClient)).EndInit();
			this.groupControlClient.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.layoutControlDeliveryData)).EndInit();
			this.layoutControlDeliveryData.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.completionMarketingSource.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textRecommendedDiscount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lookUpEditCustomerPhone.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.customerPhonesBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditCustomerCardNumber.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditCustomerSurname.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCard)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAdditionalInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCustomerPhone)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlRecommendedDiscount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCallToCustomer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem33)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSurname)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem34)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelOrder)).EndInit();
			this.panelOrder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainerDeliveryDataItemsPaymentHistoryPreferred)).EndInit();
			this.splitContainerDeliveryDataItemsPaymentHistoryPreferred.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
			this.layoutControl2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.loyaltySuggestionsGroupBox)).EndInit();
			this.loyaltySuggestionsGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupDelivery)).EndInit();
			this.groupDelivery.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.layoutControlDelivery)).EndInit();
			this.layoutControlDelivery.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditStreetAddress.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deliveryStreetAddressesBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridViewStreetAddress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionRegion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryLine1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryBuilding.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryAddressComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryFlat.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryEntrance.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryDoorphone.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryHouse.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditDeliveryDate.Properties.CalendarTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditDeliveryDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timeEditDeliveryTime.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryFloor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditDeliveryDuration.Properties)).EndInit();
		}
    }
}
