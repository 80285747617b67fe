/*
 * Wizard page for entering the guest's payment. A spin editor is bound two-way to the model's
 * CustomerPaymentSum and writes back on every change; a label shows MaxPaymentSumText; a button
 * asks the step controller to set the maximum sum. The editor itself only stops values below zero.
 * The binding source starts out typed in InitializeComponent and gets the real model afterwards.
 * The title fills a resource format with the model's real payment type name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Страница оплаты: сумма, которую гость платит через braratroNet, не больше максимальной.
    /// </summary>
    internal sealed class BraratroNetWizardPaymentControl : BraratroNetWizardControl.WizardPage
    {
        private readonly BraratroNetWizardModel model;
        private readonly BraratroNetWizardController.StepPayment controller;

        private LabelControl lblMaxPaymentSumText;
        private LabelControl lblMaxPaymentSum;
        private LabelControl lblPayment;
        private SpinEdit spinPaymentSum;
        private SimpleButton btnMaxSum;
        private BindingSource bsWizardModel;

        public BraratroNetWizardPaymentControl(BraratroNetWizardModel model, BraratroNetWizardController.StepPayment controller)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));
            if (controller == null) throw new ArgumentNullException(nameof(controller));

            this.model = model;
            this.controller = controller;
            InitializeComponent();
            // Must follow InitializeComponent, which creates the source and gives it only the
            // model type; from here the bound label and editor read and write this instance.
            bsWizardModel.DataSource = model;
        }

        public override string GetPageTitle()
        {
            return string.Format(Resources.CheckinWizardPagePaymentsTitleFormat, model.RealPaymentType.Name);
        }

        private void btnMaxSum_Click(object sender, EventArgs e)
        {
            // The page changes no value itself; the step controller sets the payment sum.
            controller.SetMaxAvailableCustomerPaymentSize();
        }

        private void InitializeComponent()
        {
            bsWizardModel = new BindingSource();
            lblMaxPaymentSumText = new LabelControl();
            lblMaxPaymentSum = new LabelControl();
            lblPayment = new LabelControl();
            spinPaymentSum = new SpinEdit();
            btnMaxSum = new SimpleButton();
            SuspendLayout();
            // 
            // bsWizardModel
            // 
            bsWizardModel.DataSource = typeof(BraratroNetWizardModel);
            // 
            // lblMaxPaymentSumText
            // 
            lblMaxPaymentSumText.Location = new Point(12, 12);
            lblMaxPaymentSumText.Name = "lblMaxPaymentSumText";
            lblMaxPaymentSumText.Text = "Maximum payment:";
            // 
            // lblMaxPaymentSum
            // 
            lblMaxPaymentSum.DataBindings.Add(new Binding("Text", bsWizardModel, "MaxPaymentSumText", true));
            lblMaxPaymentSum.Location = new Point(140, 12);
            lblMaxPaymentSum.Name = "lblMaxPaymentSum";
            // 
            // lblPayment
            // 
            lblPayment.Location = new Point(12, 42);
            lblPayment.Name = "lblPayment";
            lblPayment.Text = "Payment:";
            // 
            // spinPaymentSum
            // 
            spinPaymentSum.DataBindings.Add(new Binding("EditValue", bsWizardModel, "CustomerPaymentSum", true, DataSourceUpdateMode.OnPropertyChanged));
            spinPaymentSum.Location = new Point(140, 39);
            spinPaymentSum.Name = "spinPaymentSum";
            spinPaymentSum.Properties.MinValue = 0;
            spinPaymentSum.Size = new Size(120, 20);
            // 
            // btnMaxSum
            // 
            btnMaxSum.Location = new Point(266, 38);
            btnMaxSum.Name = "btnMaxSum";
            btnMaxSum.Size = new Size(75, 22);
            btnMaxSum.Text = "Maximum";
            btnMaxSum.Click += btnMaxSum_Click;
            // 
            // BraratroNetWizardPaymentControl
            // 
            Controls.Add(lblMaxPaymentSumText);
            Controls.Add(lblMaxPaymentSum);
            Controls.Add(lblPayment);
            Controls.Add(spinPaymentSum);
            Controls.Add(btnMaxSum);
            Name = "BraratroNetWizardPaymentControl";
            Size = new Size(483, 300);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
