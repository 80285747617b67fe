/*
 * Dialog that edits a DeletionMethodModel through data binding and closes with OK only after
 * OrderItemDeletionFormController accepts the data. The lookup and memo push edits into the model
 * as soon as they change, and the error provider reads errors through the same binding source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Brarovo.Plugin.Delivery.DeliveryEditor.PrintedOrderItemDeletion
{
    /// <summary>
    /// Asks how printed items are deleted: the removal type and a comment.
    /// </summary>
    internal sealed class OrderItemDeletionForm : XtraForm
    {
        private readonly DeletionMethodModel model;
        private readonly OrderItemDeletionFormController controller;

        private IContainer components;
        private LabelControl labelProductName;
        private LabelControl labelRemovalType;
        private LookUpEdit lookUpRemovalType;
        private LabelControl labelComment;
        private MemoEdit memoComment;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private BindingSource bindingSource;
        private DXErrorProvider errorProvider;

        public OrderItemDeletionForm(DeletionMethodModel model, OrderItemDeletionFormController controller)
        {
            // Controls must exist before the data sources below are attached to them.
            InitializeComponent();

            this.model = model;
            this.controller = controller;

            lookUpRemovalType.Properties.DataSource = model.RemovalTypes;
            // Replaces the type set in InitializeComponent with the live model, so the bound
            // label, lookup and memo now read and write this instance.
            bindingSource.DataSource = model;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // On failure the controller has already shown the message, and the dialog stays open
            // for correction.
            if (controller.ValidateData())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Escape also ends up here, since this button is the form's CancelButton.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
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
            components = new Container();
            labelProductName = new LabelControl();
            labelRemovalType = new LabelControl();
            lookUpRemovalType = new LookUpEdit();
            labelComment = new LabelControl();
            memoComment = new MemoEdit();
            buttonOk = new SimpleButton();
            buttonCancel = new SimpleButton();
            bindingSource = new BindingSource(components);
            errorProvider = new DXErrorProvider(components);
            ((ISupportInitialize)lookUpRemovalType.Properties).BeginInit();
            ((ISupportInitialize)memoComment.Properties).BeginInit();
            ((ISupportInitialize)bindingSource).BeginInit();
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();

            labelProductName.DataBindings.Add(new Binding("Text", bindingSource, "ProductName", true));
            labelProductName.Location = new Point(12, 12);
            labelProductName.Name = "labelProductName";

            labelRemovalType.Location = new Point(12, 38);
            labelRemovalType.Name = "labelRemovalType";
            labelRemovalType.Text = "Removal type:";

            lookUpRemovalType.DataBindings.Add(new Binding("EditValue", bindingSource, "SelectedRemovalType", true, DataSourceUpdateMode.OnPropertyChanged));
            lookUpRemovalType.Location = new Point(110, 35);
            lookUpRemovalType.Name = "lookUpRemovalType";
            lookUpRemovalType.Size = new Size(262, 20);

            labelComment.Location = new Point(12, 64);
            labelComment.Name = "labelComment";
            labelComment.Text = "Comment:";

            memoComment.DataBindings.Add(new Binding("EditValue", bindingSource, "Comment", true, DataSourceUpdateMode.OnPropertyChanged));
            memoComment.Location = new Point(110, 61);
            memoComment.Name = "memoComment";
            memoComment.Size = new Size(262, 60);

            buttonOk.Location = new Point(216, 133);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.Text = "OK";
            buttonOk.Click += buttonOk_Click;

            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(297, 133);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += buttonCancel_Click;

            bindingSource.DataSource = typeof(DeletionMethodModel);

            errorProvider.ContainerControl = this;
            errorProvider.DataSource = bindingSource;

            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(384, 168);
            Controls.Add(labelProductName);
            Controls.Add(labelRemovalType);
            Controls.Add(lookUpRemovalType);
            Controls.Add(labelComment);
            Controls.Add(memoComment);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OrderItemDeletionForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Delete printed items";
            ((ISupportInitialize)lookUpRemovalType.Properties).EndInit();
            ((ISupportInitialize)memoComment.Properties).EndInit();
            ((ISupportInitialize)bindingSource).EndInit();
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
