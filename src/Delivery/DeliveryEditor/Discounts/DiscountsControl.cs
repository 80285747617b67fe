/*
 * Discounts dialog built from a DiscountsEditModel. Two top-down flow panels show the available
 * and the selected discounts. Each panel is rebuilt in full whenever the matching model collection
 * raises CollectionChanged. Two labels are bound to the order sum with and without discounts. OK
 * and Cancel only set the dialog result. Closing the form always calls the model's OnEditExit,
 * whichever button closed it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts
{
    /// <summary>
    /// Discounts dialog of the order editor: the discounts the order may take (ticked ones are
    /// chosen), the discounts chosen so far and the order sum with them. The caller applies the
    /// model's choice on OK.
    /// </summary>
    internal sealed class DiscountsControl : XtraForm
    {
        private readonly DiscountsEditModel model;

        private IContainer components;
        private LabelControl labelAvailable;
        private FlowLayoutPanel panelAvailable;
        private LabelControl labelSelected;
        private FlowLayoutPanel panelSelected;
        private LabelControl labelOrderSum;
        private LabelControl labelOrderSumWithDiscounts;
        private SimpleButton buttonOk;
        private SimpleButton buttonCancel;
        private BindingSource bindingSource;

        public DiscountsControl(DiscountsEditModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            // Creates the binding source and panels, so it must run before the model is attached
            // or the item lists are drawn.
            InitializeComponent();

            this.model = model;
            bindingSource.DataSource = model;

            // The model changes both lists in place when a discount is ticked or unticked.
            ((INotifyCollectionChanged)model.AvailableItems).CollectionChanged += (s, e) => ShowAvailableItems();
            ((INotifyCollectionChanged)model.SelectedItems).CollectionChanged += (s, e) => ShowSelectedItems();
            // The handlers fire only on later changes, so both panels are filled once here.
            ShowAvailableItems();
            ShowSelectedItems();
        }

        private void ShowAvailableItems()
        {
            // Each rebuild drops every item control and creates one per item, so the panel always
            // mirrors the collection's current order.
            ClearPanel(panelAvailable);
            foreach (var item in model.AvailableItems)
                panelAvailable.Controls.Add(new AvailableDiscountControl(item));
        }

        private void ShowSelectedItems()
        {
            ClearPanel(panelSelected);
            foreach (var item in model.SelectedItems)
                panelSelected.Controls.Add(new SelectedDiscountControl(item));
        }

        private static void ClearPanel(Control panel)
        {
            // Disposing a control removes it from its parent, so the count drops each pass and the
            // loop ends; Controls.Clear would only detach them without disposing.
            while (panel.Controls.Count > 0)
                panel.Controls[0].Dispose();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The model listens to the order's discounts until editing ends.
            model.OnEditExit();
            // Called on every close, OK or Cancel, before the base raises FormClosed.
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the binding source, so disposing it releases the source too.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            labelAvailable = new LabelControl();
            panelAvailable = new FlowLayoutPanel();
            labelSelected = new LabelControl();
            panelSelected = new FlowLayoutPanel();
            labelOrderSum = new LabelControl();
            labelOrderSumWithDiscounts = new LabelControl();
            buttonOk = new SimpleButton();
            buttonCancel = new SimpleButton();
            bindingSource = new BindingSource(components);
            ((ISupportInitialize)bindingSource).BeginInit();
            SuspendLayout();

            labelAvailable.Location = new Point(12, 12);
            labelAvailable.Name = "labelAvailable";
            labelAvailable.Text = "Available:";

            panelAvailable.AutoScroll = true;
            panelAvailable.FlowDirection = FlowDirection.TopDown;
            panelAvailable.Location = new Point(12, 31);
            panelAvailable.Name = "panelAvailable";
            panelAvailable.Size = new Size(300, 300);
            panelAvailable.WrapContents = false;

            labelSelected.Location = new Point(324, 12);
            labelSelected.Name = "labelSelected";
            labelSelected.Text = "Selected:";

            panelSelected.AutoScroll = true;
            panelSelected.FlowDirection = FlowDirection.TopDown;
            panelSelected.Location = new Point(324, 31);
            panelSelected.Name = "panelSelected";
            panelSelected.Size = new Size(300, 300);
            panelSelected.WrapContents = false;

            labelOrderSum.DataBindings.Add(new Binding("Text", bindingSource, "OrderSum", true));
            labelOrderSum.Location = new Point(12, 343);
            labelOrderSum.Name = "labelOrderSum";

            labelOrderSumWithDiscounts.DataBindings.Add(new Binding("Text", bindingSource, "OrderSumWithDiscounts", true));
            labelOrderSumWithDiscounts.Location = new Point(324, 343);
            labelOrderSumWithDiscounts.Name = "labelOrderSumWithDiscounts";

            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(468, 370);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.Text = "OK";

            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(549, 370);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.Text = "Cancel";

            bindingSource.DataSource = typeof(DiscountsEditModel);

            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(636, 405);
            Controls.Add(labelAvailable);
            Controls.Add(panelAvailable);
            Controls.Add(labelSelected);
            Controls.Add(panelSelected);
            Controls.Add(labelOrderSum);
            Controls.Add(labelOrderSumWithDiscounts);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DiscountsControl";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = Resources.DiscountsAndIncreases;
            ((ISupportInitialize)bindingSource).EndInit();
            ResumeLayout(false);
        }
    }
}
