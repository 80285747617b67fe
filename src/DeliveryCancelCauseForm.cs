/*
 * A modal dialog collects a delivery cancel cause, picked in a completion editor, and a free-text
 * comment. Both are bound through a BindingSource to a DeliveryCancelCauseModel that the caller
 * passes in and reads back through Model. OK validates that model and closes with DialogResult.OK
 * only when no error is reported. The model flags a missing cause as a critical error, and the
 * error provider watches the same binding source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.Data;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Validation;

namespace Brarovo.Plugin.Delivery
{
    internal sealed class DeliveryCancelCauseForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The caller's own instance; the bound editors write straight into it, so the caller reads
        /// the chosen values from it after the dialog closes.
        /// </summary>
        private readonly DeliveryCancelCauseModel model;

        private IContainer components;
        private BrarovoCompletion completionDeliveryCancelCause;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private BindingSource bindingSource;
        private DXErrorProvider errorProvider;
        private DevExpress.XtraEditors.LabelControl lblAdditionalMessage;
        private DevExpress.XtraLayout.LayoutControl layoutControl;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupCancelCause;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCancelCause;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemAdditionalMessage;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemOk;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCancel;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem;
        private DevExpress.XtraEditors.MemoEdit memoDeliveryCancelComment;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCancelComment;

        public DeliveryCancelCauseModel Model
        {
            get { return model; }
        }


        public DeliveryCancelCauseForm(DeliveryCancelCauseModel model, string additionalMessage)
        {
            InitializeComponent();
            
            this.model = model;
            // Replaces the design-time type set in InitializeComponent with the live instance, so
            // this must run after InitializeComponent.
            bindingSource.DataSource = model;

            // InitializeComponent leaves the data model null, so the editor gets its item source
            // here.
            completionDeliveryCancelCause.Properties.DataModel = new DeliveryCancelCauseCompletionModel();

            lblAdditionalMessage.Text = additionalMessage;
            // With an empty message the whole label row is hidden, not just left blank.
            layoutControlItemAdditionalMessage.Visibility = (additionalMessage.IsNullOrEmpty())
                                                                ? DevExpress.XtraLayout.Utils.LayoutVisibility.Never
                                                                : DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

            // The height is read before hiding; the layout control then shrinks by that amount,
            // which is 50 as designed, so the form does not keep a blank band.
            var spaceHeight = emptySpaceItem.Height;
            emptySpaceItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutControl.Height -= spaceHeight;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // If the model reports an error, its text is shown and the dialog stays open; for
            // example, OK with no cause chosen keeps the form up.
            var errorInfo = model.ValidateData();
            if (errorInfo.HasError())
            {
                GuiUtil.ShowErrorMessage(this, errorInfo.ErrorText);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Closes without validating, so the model may hold partial input that the caller
            // should ignore.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DeliveryCancelCauseForm));
            var buttonAppearance = new DevExpress.Utils.SerializableAppearanceObject();
            buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            layoutControl = new DevExpress.XtraLayout.LayoutControl();
            memoDeliveryCancelComment = new DevExpress.XtraEditors.MemoEdit();
            bindingSource = new BindingSource();
            buttonOk = new DevExpress.XtraEditors.SimpleButton();
            lblAdditionalMessage = new DevExpress.XtraEditors.LabelControl();
            completionDeliveryCancelCause = new BrarovoCompletion();
            layoutControlGroupCancelCause = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItemCancelCause = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItemAdditionalMessage = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItemOk = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItemCancel = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutControlItemCancelComment = new DevExpress.XtraLayout.LayoutControlItem();
            errorProvider = new DXErrorProvider();
            ((ISupportInitialize)layoutControl).BeginInit();
            layoutControl.SuspendLayout();
            ((ISupportInitialize)memoDeliveryCancelComment.Properties).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            ((ISupportInitialize)completionDeliveryCancelCause.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroupCancelCause).BeginInit();
            ((ISupportInitialize)layoutControlItemCancelCause).BeginInit();
            ((ISupportInitialize)layoutControlItemAdditionalMessage).BeginInit();
            ((ISupportInitialize)layoutControlItemOk).BeginInit();
            ((ISupportInitialize)layoutControlItemCancel).BeginInit();
            ((ISupportInitialize)emptySpaceItem).BeginInit();
            ((ISupportInitialize)layoutControlItemCancelComment).BeginInit();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();

            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.StyleController = layoutControl;
            buttonCancel.Click += buttonCancel_Click;

            resources.ApplyResources(layoutControl, "layoutControl");
            layoutControl.Controls.Add(memoDeliveryCancelComment);
            layoutControl.Controls.Add(buttonCancel);
            layoutControl.Controls.Add(buttonOk);
            layoutControl.Controls.Add(lblAdditionalMessage);
            layoutControl.Controls.Add(completionDeliveryCancelCause);
            layoutControl.Name = "layoutControl";
            layoutControl.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(711, 245, 440, 483);
            layoutControl.OptionsFocus.EnableAutoTabOrder = false;
            layoutControl.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignMode.AlignInLayoutControl;
            layoutControl.OptionsView.AutoSizeInLayoutControl = DevExpress.XtraLayout.AutoSizeModes.AutoSize;
            layoutControl.Root = layoutControlGroupCancelCause;

            memoDeliveryCancelComment.DataBindings.Add(new Binding("EditValue", bindingSource, "DeliveryCancelComment", true));
            resources.ApplyResources(memoDeliveryCancelComment, "memoDeliveryCancelComment");
            memoDeliveryCancelComment.Name = "memoDeliveryCancelComment";
            memoDeliveryCancelComment.Properties.LinesCount = 3;
            memoDeliveryCancelComment.StyleController = layoutControl;

            bindingSource.DataSource = typeof(DeliveryCancelCauseModel);

            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.StyleController = layoutControl;
            buttonOk.Click += buttonOk_Click;

            resources.ApplyResources(lblAdditionalMessage, "lblAdditionalMessage");
            lblAdditionalMessage.Name = "lblAdditionalMessage";
            lblAdditionalMessage.StyleController = layoutControl;

            completionDeliveryCancelCause.DataBindings.Add(new Binding("EditValue", bindingSource, "DeliveryCancelCause", true, DataSourceUpdateMode.OnPropertyChanged));
            completionDeliveryCancelCause.EnterMoveNextControl = true;
            resources.ApplyResources(completionDeliveryCancelCause, "completionDeliveryCancelCause");
            completionDeliveryCancelCause.Name = "completionDeliveryCancelCause";
            completionDeliveryCancelCause.Properties.AddIfNotExists = false;
            completionDeliveryCancelCause.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            completionDeliveryCancelCause.Properties.Buttons.AddRange(new[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(
                    (DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons")),
                new DevExpress.XtraEditors.Controls.EditorButton(
                    (DevExpress.XtraEditors.Controls.ButtonPredefines)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons1"),
                    resources.GetString("completionDeliveryCancelCause.Properties.Buttons2"),
                    (int)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons3"),
                    (bool)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons4"),
                    (bool)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons5"),
                    (bool)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons6"),
                    (DevExpress.XtraEditors.ImageLocation)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons7"),
                    (Image)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons8"),
                    new DevExpress.Utils.KeyShortcut(Keys.None),
                    buttonAppearance,
                    resources.GetString("completionDeliveryCancelCause.Properties.Buttons9"),
                    resources.GetObject("completionDeliveryCancelCause.Properties.Buttons10"),
                    (DevExpress.Utils.SuperToolTip)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons11"),
                    (bool)resources.GetObject("completionDeliveryCancelCause.Properties.Buttons12"))
            });
            completionDeliveryCancelCause.Properties.CurrentObject = null;
            completionDeliveryCancelCause.Properties.DataModel = null;
            completionDeliveryCancelCause.Properties.DropDownRows = 13;
            completionDeliveryCancelCause.Properties.ExactNameDeletedITemsShow = true;
            completionDeliveryCancelCause.Properties.FirstColumnWidth = 20;
            completionDeliveryCancelCause.Properties.HotTrackItems = false;
            completionDeliveryCancelCause.Properties.ImmediatePopup = true;
            completionDeliveryCancelCause.Properties.NullText = resources.GetString("completionDeliveryCancelCause.Properties.NullText");
            completionDeliveryCancelCause.Properties.ShowAddButton = true;
            completionDeliveryCancelCause.Properties.ShowEditButton = true;
            completionDeliveryCancelCause.Properties.ShowFooter = false;
            completionDeliveryCancelCause.Properties.ShowHeader = false;
            completionDeliveryCancelCause.Properties.ShowPopupShadow = false;
            completionDeliveryCancelCause.Properties.SortData = true;
            completionDeliveryCancelCause.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            completionDeliveryCancelCause.Properties.ValidateOnEnterKey = true;
            completionDeliveryCancelCause.StyleController = layoutControl;

            resources.ApplyResources(layoutControlGroupCancelCause, "layoutControlGroupCancelCause");
            layoutControlGroupCancelCause.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
            {
                layoutControlItemCancelCause,
                layoutControlItemAdditionalMessage,
                layoutControlItemOk,
                layoutControlItemCancel,
                emptySpaceItem,
                layoutControlItemCancelComment
            });
            layoutControlGroupCancelCause.Location = new Point(0, 0);
            layoutControlGroupCancelCause.Name = "Root";
            layoutControlGroupCancelCause.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
            layoutControlGroupCancelCause.Size = new Size(454, 231);
            layoutControlGroupCancelCause.TextVisible = false;

            layoutControlItemCancelCause.Control = completionDeliveryCancelCause;
            resources.ApplyResources(layoutControlItemCancelCause, "layoutControlItemCancelCause");
            layoutControlItemCancelCause.Location = new Point(0, 0);
            layoutControlItemCancelCause.Name = "layoutControlItemCancelCause";
            layoutControlItemCancelCause.Size = new Size(446, 40);
            layoutControlItemCancelCause.TextLocation = DevExpress.Utils.Locations.Top;
            layoutControlItemCancelCause.TextSize = new Size(254, 13);

            layoutControlItemAdditionalMessage.Control = lblAdditionalMessage;
            resources.ApplyResources(layoutControlItemAdditionalMessage, "layoutControlItemAdditionalMessage");
            layoutControlItemAdditionalMessage.Location = new Point(0, 118);
            layoutControlItemAdditionalMessage.Name = "layoutControlItemAdditionalMessage";
            layoutControlItemAdditionalMessage.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 10, 6);
            layoutControlItemAdditionalMessage.Size = new Size(446, 29);
            layoutControlItemAdditionalMessage.TextSize = new Size(0, 0);
            layoutControlItemAdditionalMessage.TextToControlDistance = 0;
            layoutControlItemAdditionalMessage.TextVisible = false;

            layoutControlItemOk.Control = buttonOk;
            resources.ApplyResources(layoutControlItemOk, "layoutControlItemOk");
            layoutControlItemOk.Location = new Point(0, 147);
            layoutControlItemOk.Name = "layoutControlItemOk";
            layoutControlItemOk.Size = new Size(276, 26);
            layoutControlItemOk.Spacing = new DevExpress.XtraLayout.Utils.Padding(100, 0, 0, 0);
            layoutControlItemOk.TextSize = new Size(0, 0);
            layoutControlItemOk.TextToControlDistance = 0;
            layoutControlItemOk.TextVisible = false;

            layoutControlItemCancel.Control = buttonCancel;
            resources.ApplyResources(layoutControlItemCancel, "layoutControlItemCancel");
            layoutControlItemCancel.Location = new Point(276, 147);
            layoutControlItemCancel.Name = "layoutControlItemCancel";
            layoutControlItemCancel.Size = new Size(170, 26);
            layoutControlItemCancel.TextSize = new Size(0, 0);
            layoutControlItemCancel.TextToControlDistance = 0;
            layoutControlItemCancel.TextVisible = false;

            emptySpaceItem.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem, "emptySpaceItem");
            emptySpaceItem.Location = new Point(0, 173);
            emptySpaceItem.Name = "emptySpaceItem1";
            emptySpaceItem.Size = new Size(446, 50);
            emptySpaceItem.TextSize = new Size(0, 0);

            layoutControlItemCancelComment.Control = memoDeliveryCancelComment;
            resources.ApplyResources(layoutControlItemCancelComment, "layoutControlItemCancelComment");
            layoutControlItemCancelComment.Location = new Point(0, 40);
            layoutControlItemCancelComment.Name = "layoutControlItemCancelComment";
            layoutControlItemCancelComment.Size = new Size(446, 78);
            layoutControlItemCancelComment.TextLocation = DevExpress.Utils.Locations.Top;
            layoutControlItemCancelComment.TextSize = new Size(254, 13);

            errorProvider.ContainerControl = this;
            errorProvider.DataSource = bindingSource;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(layoutControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DeliveryCancelCauseForm";
            ShowIcon = false;
            ShowInTaskbar = false;

            ((ISupportInitialize)layoutControl).EndInit();
            layoutControl.ResumeLayout(false);
            ((ISupportInitialize)memoDeliveryCancelComment.Properties).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ((ISupportInitialize)completionDeliveryCancelCause.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroupCancelCause).EndInit();
            ((ISupportInitialize)layoutControlItemCancelCause).EndInit();
            ((ISupportInitialize)layoutControlItemAdditionalMessage).EndInit();
            ((ISupportInitialize)layoutControlItemOk).EndInit();
            ((ISupportInitialize)layoutControlItemCancel).EndInit();
            ((ISupportInitialize)emptySpaceItem).EndInit();
            ((ISupportInitialize)layoutControlItemCancelComment).EndInit();
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }

    /// <summary>
    /// Setters pass their property name to Changed; these names must match the
    /// "DeliveryCancelCause" and "DeliveryCancelComment" binding strings in the form.
    /// </summary>
    internal class DeliveryCancelCauseModel : EditRecord
    {
        private DeliveryCancelCause deliveryCancelCause;
        private string deliveryCancelComment;

        public DeliveryCancelCause DeliveryCancelCause
        {
            get { return deliveryCancelCause; }
            set
            {
                deliveryCancelCause = value;
                Changed("DeliveryCancelCause");
            }
        }

        public string DeliveryCancelComment
        {
            get { return deliveryCancelComment; }
            set
            {
                deliveryCancelComment = value;
                Changed("DeliveryCancelComment");
            }
        }

        /// <summary>
        /// Only the cause is required; the comment may stay null or empty without raising any
        /// error.
        /// </summary>
        public override void GetPropertyError(string propertyName, DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info)
        {
            if ("DeliveryCancelCause" == propertyName && DeliveryCancelCause == null)
            {
                info.ErrorType = ErrorType.Critical;
                info.ErrorText = Resources.InputDeliveryCancelCause;
            }
        }
    }
}
