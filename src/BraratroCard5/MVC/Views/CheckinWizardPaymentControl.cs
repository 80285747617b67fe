/*
 * A wizard page where the customer enters how much of the order to pay with the current payment
 * type. Its controls show the model through one BindingSource: the spin editor is bound to
 * CustomerPaymentSum, and the labels to MaxPaymentSumText, OrderSumText and the AuthorizationInfo
 * name and phone. The page learns its limits only when the step controller raises Initialized. It
 * then caps the editor, fills the maximum label and calls the controller's
 * SetMaxAvailableCustomerPaymentSize with false. The max-sum button makes the same call with true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Brarovo.Data;
using Brarovo.Framework.Common.Currency;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views
{
    internal sealed class CheckinWizardPaymentControl : CheckinWizardControl.WizardPage
    {
        private readonly CheckinWizardModel model;
        private readonly CheckinWizardController.StepPayment controller;

        private IContainer components;
        private LabelControl lblPayment;
        private SpinEdit spinPaymentSum;
        private LabelControl lblMaxPaymentSumText;
        private LabelControl lblMaxPaymentSum;
        private BindingSource bsWizardModel;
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
        private SimpleButton btnMaxSum;
        private LayoutControl layoutControl1;
        private LayoutControlGroup layoutControlGroup1;
        private LayoutControlItem layoutControlItem1;
        private LayoutControlItem layoutControlItem2;
        private LayoutControlItem layoutControlItem3;
        private LayoutControlItem layoutControlItem4;
        private LayoutControlItem layoutControlItem5;
        private EmptySpaceItem emptySpaceItem4;
        private EmptySpaceItem emptySpaceItem5;

        public CheckinWizardPaymentControl(CheckinWizardModel model, CheckinWizardController.StepPayment controller)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            if (controller == null)
                throw new ArgumentNullException("controller");

            this.model = model;
            this.controller = controller;

            // Must run before the lines below, which change the editor's properties and the
            // binding source that it creates.
            InitializeComponent();

            // The live model, which InitializeComponent already gave the binding source (see there);
            // the bindings on CustomerPaymentSum, MaxPaymentSumText, OrderSumText and AuthorizationInfo
            // read from it.
            bsWizardModel.DataSource = this.model;

            spinPaymentSum.Properties.MinValue = 0;
            // A currency with fractional digits, say 2, keeps the n2 formats set in
            // InitializeComponent. A currency with 0 digits makes the editor integer-only and
            // switches to n0.
            spinPaymentSum.Properties.IsFloatValue = CurrencyHelper.CurrentCurrencyFractionalPartLength > 0;

            if (!spinPaymentSum.Properties.IsFloatValue)
            {
                spinPaymentSum.Properties.DisplayFormat.FormatString = "n0";
                spinPaymentSum.Properties.EditFormat.FormatString = "n0";
                spinPaymentSum.Properties.EditMask = "n0";
            }

            // The allowed maximum is unknown until the controller raises this event, so the editor
            // keeps its initial cap of 100000000 until then.
            controller.Initialized += OnStepControllerInitialized;
        }

        /// <inheritdoc />
        public override string GetPageTitle()
        {
            // The title names the payment type the model actually uses.
            return string.Format(Resources.CheckinWizardPagePaymentsTitleFormat, model.RealPaymentType.Name);
        }

        private void OnStepControllerInitialized(decimal maxSum, decimal? bonusesSum = null)
        {
            SetPaymentLimits(maxSum, bonusesSum);
        }

        private void SetPaymentLimits(decimal maxSum, decimal? bonusesSum)
        {
            // Invariant culture gives a fixed decimal point, so 1500.5 shows as "1500.5" whatever
            // the user's locale. Bonuses, when given, are appended through the resource format.
            lblMaxPaymentSum.Text = maxSum.ToString(CultureInfo.InvariantCulture);
            if (bonusesSum != null)
                lblMaxPaymentSum.Text += string.Format(Resources.BonusSumFormat, bonusesSum.Value);

            // Replaces the initial cap so the editor cannot exceed the sum the controller allows.
            spinPaymentSum.Properties.MaxValue = maxSum;

            // Called only after MaxValue is set, so a size the controller writes to the bound sum
            // already falls within the new range.
            controller.SetMaxAvailableCustomerPaymentSize(false);
        }

        private void spinMaxPaymentSize_KeyUp(object sender, KeyEventArgs e)
        {
            // Validates on every key release, so the bound CustomerPaymentSum follows typing and
            // not just the moment focus leaves the editor.
            spinPaymentSum.DoValidate();
        }

        private void btnMaxSum_Click(object sender, EventArgs e)
        {
            controller.SetMaxAvailableCustomerPaymentSize(true);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns bsWizardModel, so disposing it releases the binding source.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(CheckinWizardPaymentControl));
            lblPayment = new LabelControl();
            layoutControl1 = new LayoutControl();
            btnMaxSum = new SimpleButton();
            lblMaxPaymentSum = new LabelControl();
            bsWizardModel = new BindingSource(components);
            spinPaymentSum = new SpinEdit();
            lblMaxPaymentSumText = new LabelControl();
            layoutControlGroup1 = new LayoutControlGroup();
            layoutControlItem1 = new LayoutControlItem();
            layoutControlItem2 = new LayoutControlItem();
            layoutControlItem3 = new LayoutControlItem();
            layoutControlItem4 = new LayoutControlItem();
            layoutControlItem5 = new LayoutControlItem();
            emptySpaceItem4 = new EmptySpaceItem();
            emptySpaceItem5 = new EmptySpaceItem();
            layoutControl2 = new LayoutControl();
            layoutControlGroup5 = new LayoutControlGroup();
            simpleLabelItem1 = new SimpleLabelItem();
            simpleLabelItem2 = new SimpleLabelItem();
            simpleLabelItem4 = new SimpleLabelItem();
            simpleLabelItem5 = new SimpleLabelItem();
            emptySpaceItem1 = new EmptySpaceItem();
            emptySpaceItem2 = new EmptySpaceItem();
            emptySpaceItem3 = new EmptySpaceItem();
            lblPaymentText = new SimpleLabelItem();
            simpleLabelItem6 = new SimpleLabelItem();
            ((ISupportInitialize)layoutControl1).BeginInit();
            layoutControl1.SuspendLayout();
            // The live model, set before BeginInit: Mono's BindingSource ignores a data source set while
            // it initializes, and the nested AuthorizationInfo bindings below, which connect as they are
            // added, stay on the list they found then (a type-only source gives them an empty one).
            bsWizardModel.DataSource = model;
            ((ISupportInitialize)bsWizardModel).BeginInit();
            ((ISupportInitialize)spinPaymentSum.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup1).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            ((ISupportInitialize)layoutControlItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem3).BeginInit();
            ((ISupportInitialize)layoutControlItem4).BeginInit();
            ((ISupportInitialize)layoutControlItem5).BeginInit();
            ((ISupportInitialize)emptySpaceItem4).BeginInit();
            ((ISupportInitialize)emptySpaceItem5).BeginInit();
            ((ISupportInitialize)layoutControl2).BeginInit();
            ((ISupportInitialize)layoutControlGroup5).BeginInit();
            ((ISupportInitialize)simpleLabelItem1).BeginInit();
            ((ISupportInitialize)simpleLabelItem2).BeginInit();
            ((ISupportInitialize)simpleLabelItem4).BeginInit();
            ((ISupportInitialize)simpleLabelItem5).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            ((ISupportInitialize)emptySpaceItem2).BeginInit();
            ((ISupportInitialize)emptySpaceItem3).BeginInit();
            ((ISupportInitialize)lblPaymentText).BeginInit();
            ((ISupportInitialize)simpleLabelItem6).BeginInit();
            SuspendLayout();

            // lblPayment
            resources.ApplyResources(lblPayment, "lblPayment");
            lblPayment.Appearance.Font = (Font)resources.GetObject("lblPayment.Appearance.Font");
            lblPayment.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            lblPayment.Name = "lblPayment";
            lblPayment.StyleController = layoutControl1;

            // layoutControl1
            layoutControl1.Controls.Add(btnMaxSum);
            layoutControl1.Controls.Add(lblMaxPaymentSum);
            layoutControl1.Controls.Add(lblPayment);
            layoutControl1.Controls.Add(spinPaymentSum);
            layoutControl1.Controls.Add(lblMaxPaymentSumText);
            resources.ApplyResources(layoutControl1, "layoutControl1");
            layoutControl1.Name = "layoutControl1";
            layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(552, 341, 550, 350);
            layoutControl1.Root = layoutControlGroup1;

            // btnMaxSum
            resources.ApplyResources(btnMaxSum, "btnMaxSum");
            btnMaxSum.Name = "btnMaxSum";
            btnMaxSum.StyleController = layoutControl1;
            btnMaxSum.Click += btnMaxSum_Click;

            // lblMaxPaymentSum
            resources.ApplyResources(lblMaxPaymentSum, "lblMaxPaymentSum");
            lblMaxPaymentSum.Appearance.Font = (Font)resources.GetObject("lblMaxPaymentSum.Appearance.Font");
            lblMaxPaymentSum.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            lblMaxPaymentSum.DataBindings.Add(new Binding("Text", bsWizardModel, "MaxPaymentSumText", true));
            lblMaxPaymentSum.Name = "lblMaxPaymentSum";
            lblMaxPaymentSum.StyleController = layoutControl1;

            // spinPaymentSum
            resources.ApplyResources(spinPaymentSum, "spinPaymentSum");
            spinPaymentSum.DataBindings.Add(new Binding("EditValue", bsWizardModel, "CustomerPaymentSum", true));
            spinPaymentSum.Name = "spinPaymentSum";
            spinPaymentSum.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            spinPaymentSum.Properties.DisplayFormat.FormatString = "n2";
            spinPaymentSum.Properties.DisplayFormat.FormatType = FormatType.Numeric;
            spinPaymentSum.Properties.EditFormat.FormatString = "n2";
            spinPaymentSum.Properties.EditFormat.FormatType = FormatType.Numeric;
            spinPaymentSum.Properties.Mask.EditMask = resources.GetString("spinPaymentSum.Properties.Mask.EditMask");
            spinPaymentSum.Properties.MaxValue = new decimal(new int[] { 100000000, 0, 0, 0 });
            spinPaymentSum.StyleController = layoutControl1;
            spinPaymentSum.KeyUp += spinMaxPaymentSize_KeyUp;

            // lblMaxPaymentSumText
            resources.ApplyResources(lblMaxPaymentSumText, "lblMaxPaymentSumText");
            lblMaxPaymentSumText.Appearance.Font = (Font)resources.GetObject("lblMaxPaymentSumText.Appearance.Font");
            lblMaxPaymentSumText.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            lblMaxPaymentSumText.Name = "lblMaxPaymentSumText";
            lblMaxPaymentSumText.StyleController = layoutControl1;

            // layoutControlGroup1
            resources.ApplyResources(layoutControlGroup1, "layoutControlGroup1");
            layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new BaseLayoutItem[]
            {
                layoutControlItem1,
                layoutControlItem2,
                layoutControlItem3,
                layoutControlItem4,
                layoutControlItem5,
                emptySpaceItem4,
                emptySpaceItem5
            });
            layoutControlGroup1.Location = new Point(0, 0);
            layoutControlGroup1.Name = "Root";
            layoutControlGroup1.Size = new Size(510, 160);
            layoutControlGroup1.TextVisible = false;

            // layoutControlItem1
            layoutControlItem1.Control = lblMaxPaymentSumText;
            resources.ApplyResources(layoutControlItem1, "layoutControlItem1");
            layoutControlItem1.Location = new Point(0, 22);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new Size(490, 18);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextToControlDistance = 0;
            layoutControlItem1.TextVisible = false;

            // layoutControlItem2
            layoutControlItem2.Control = lblMaxPaymentSum;
            resources.ApplyResources(layoutControlItem2, "layoutControlItem2");
            layoutControlItem2.Location = new Point(0, 40);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Size = new Size(490, 18);
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextToControlDistance = 0;
            layoutControlItem2.TextVisible = false;

            // layoutControlItem3
            layoutControlItem3.Control = lblPayment;
            resources.ApplyResources(layoutControlItem3, "layoutControlItem3");
            layoutControlItem3.Location = new Point(0, 58);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Size = new Size(490, 18);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextToControlDistance = 0;
            layoutControlItem3.TextVisible = false;

            // layoutControlItem4
            layoutControlItem4.Control = spinPaymentSum;
            layoutControlItem4.ControlAlignment = ContentAlignment.MiddleCenter;
            resources.ApplyResources(layoutControlItem4, "layoutControlItem4");
            layoutControlItem4.Location = new Point(0, 76);
            layoutControlItem4.Name = "layoutControlItem4";
            layoutControlItem4.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem4.Size = new Size(490, 28);
            layoutControlItem4.Spacing = new DevExpress.XtraLayout.Utils.Padding(4, 4, 4, 4);
            layoutControlItem4.TextSize = new Size(0, 0);
            layoutControlItem4.TextToControlDistance = 0;
            layoutControlItem4.TextVisible = false;
            layoutControlItem4.TrimClientAreaToControl = false;

            // layoutControlItem5
            layoutControlItem5.Control = btnMaxSum;
            layoutControlItem5.ControlAlignment = ContentAlignment.MiddleCenter;
            resources.ApplyResources(layoutControlItem5, "layoutControlItem5");
            layoutControlItem5.Location = new Point(0, 104);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new Size(490, 26);
            layoutControlItem5.TextSize = new Size(0, 0);
            layoutControlItem5.TextToControlDistance = 0;
            layoutControlItem5.TextVisible = false;

            // emptySpaceItem4
            emptySpaceItem4.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem4, "emptySpaceItem4");
            emptySpaceItem4.Location = new Point(0, 0);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new Size(490, 22);
            emptySpaceItem4.TextSize = new Size(0, 0);

            // emptySpaceItem5
            emptySpaceItem5.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem5, "emptySpaceItem5");
            emptySpaceItem5.Location = new Point(0, 130);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new Size(490, 10);
            emptySpaceItem5.TextSize = new Size(0, 0);

            // layoutControl2
            resources.ApplyResources(layoutControl2, "layoutControl2");
            layoutControl2.Name = "layoutControl2";
            layoutControl2.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(776, 426, 509, 350);
            layoutControl2.Root = layoutControlGroup5;

            // layoutControlGroup5
            resources.ApplyResources(layoutControlGroup5, "layoutControlGroup5");
            layoutControlGroup5.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroup5.GroupBordersVisible = false;
            layoutControlGroup5.Items.AddRange(new BaseLayoutItem[]
            {
                simpleLabelItem1,
                simpleLabelItem2,
                simpleLabelItem4,
                simpleLabelItem5,
                emptySpaceItem1,
                emptySpaceItem2,
                emptySpaceItem3,
                lblPaymentText,
                simpleLabelItem6
            });
            layoutControlGroup5.Location = new Point(0, 0);
            layoutControlGroup5.Name = "Root";
            layoutControlGroup5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup5.Size = new Size(510, 50);
            layoutControlGroup5.TextVisible = false;

            // simpleLabelItem1
            simpleLabelItem1.AllowHotTrack = false;
            simpleLabelItem1.AppearanceItemCaption.Font = (Font)resources.GetObject("simpleLabelItem1.AppearanceItemCaption.Font");
            simpleLabelItem1.AppearanceItemCaption.Options.UseFont = true;
            simpleLabelItem1.AppearanceItemCaption.Options.UseTextOptions = true;
            simpleLabelItem1.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(simpleLabelItem1, "simpleLabelItem1");
            simpleLabelItem1.Location = new Point(0, 0);
            simpleLabelItem1.Name = "simpleLabelItem1";
            simpleLabelItem1.Size = new Size(85, 18);
            simpleLabelItem1.TextAlignMode = TextAlignModeItem.AutoSize;
            simpleLabelItem1.TextSize = new Size(81, 14);

            // simpleLabelItem2
            simpleLabelItem2.AllowHotTrack = false;
            simpleLabelItem2.AppearanceItemCaption.Font = (Font)resources.GetObject("simpleLabelItem2.AppearanceItemCaption.Font");
            simpleLabelItem2.AppearanceItemCaption.Options.UseFont = true;
            simpleLabelItem2.AppearanceItemCaption.Options.UseTextOptions = true;
            simpleLabelItem2.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(simpleLabelItem2, "simpleLabelItem2");
            simpleLabelItem2.Location = new Point(0, 18);
            simpleLabelItem2.Name = "simpleLabelItem2";
            simpleLabelItem2.Size = new Size(85, 32);
            simpleLabelItem2.TextAlignMode = TextAlignModeItem.AutoSize;
            simpleLabelItem2.TextSize = new Size(57, 14);

            // simpleLabelItem4
            simpleLabelItem4.AllowHotTrack = false;
            simpleLabelItem4.AppearanceItemCaption.Font = (Font)resources.GetObject("simpleLabelItem4.AppearanceItemCaption.Font");
            simpleLabelItem4.AppearanceItemCaption.Options.UseFont = true;
            resources.ApplyResources(simpleLabelItem4, "simpleLabelItem4");
            simpleLabelItem4.DataBindings.Add(new Binding("Text", bsWizardModel, "AuthorizationInfo.Name", true));
            simpleLabelItem4.Location = new Point(85, 0);
            simpleLabelItem4.Name = "simpleLabelItem3";
            simpleLabelItem4.Size = new Size(148, 18);
            simpleLabelItem4.TextAlignMode = TextAlignModeItem.AutoSize;
            simpleLabelItem4.TextSize = new Size(105, 14);

            // simpleLabelItem5
            simpleLabelItem5.AllowHotTrack = false;
            simpleLabelItem5.AppearanceItemCaption.Font = (Font)resources.GetObject("simpleLabelItem5.AppearanceItemCaption.Font");
            simpleLabelItem5.AppearanceItemCaption.Options.UseFont = true;
            resources.ApplyResources(simpleLabelItem5, "simpleLabelItem5");
            simpleLabelItem5.DataBindings.Add(new Binding("Text", bsWizardModel, "AuthorizationInfo.MainPhone", true));
            simpleLabelItem5.Location = new Point(85, 18);
            simpleLabelItem5.Name = "simpleLabelItem4";
            simpleLabelItem5.Size = new Size(148, 32);
            simpleLabelItem5.TextAlignMode = TextAlignModeItem.AutoSize;
            simpleLabelItem5.TextSize = new Size(85, 14);

            // emptySpaceItem1
            emptySpaceItem1.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem1, "emptySpaceItem1");
            emptySpaceItem1.Location = new Point(233, 0);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(10, 50);
            emptySpaceItem1.TextSize = new Size(0, 0);

            // emptySpaceItem2
            emptySpaceItem2.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem2, "emptySpaceItem2");
            emptySpaceItem2.Location = new Point(461, 18);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(49, 32);
            emptySpaceItem2.TextSize = new Size(0, 0);

            // emptySpaceItem3
            emptySpaceItem3.AllowHotTrack = false;
            resources.ApplyResources(emptySpaceItem3, "emptySpaceItem3");
            emptySpaceItem3.Location = new Point(243, 18);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new Size(218, 32);
            emptySpaceItem3.TextSize = new Size(0, 0);

            // lblPaymentText
            lblPaymentText.AllowHotTrack = false;
            lblPaymentText.AppearanceItemCaption.Font = (Font)resources.GetObject("lblPaymentText.AppearanceItemCaption.Font");
            lblPaymentText.AppearanceItemCaption.Options.UseFont = true;
            lblPaymentText.AppearanceItemCaption.Options.UseTextOptions = true;
            lblPaymentText.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(lblPaymentText, "lblPaymentText");
            lblPaymentText.Location = new Point(243, 0);
            lblPaymentText.Name = "lblPaymentText";
            lblPaymentText.Size = new Size(218, 18);
            lblPaymentText.TextSize = new Size(183, 14);

            // simpleLabelItem6
            simpleLabelItem6.AllowHotTrack = false;
            simpleLabelItem6.AppearanceItemCaption.Font = (Font)resources.GetObject("simpleLabelItem6.AppearanceItemCaption.Font");
            simpleLabelItem6.AppearanceItemCaption.Options.UseFont = true;
            simpleLabelItem6.AppearanceItemCaption.Options.UseTextOptions = true;
            simpleLabelItem6.AppearanceItemCaption.TextOptions.HAlignment = HorzAlignment.Far;
            resources.ApplyResources(simpleLabelItem6, "simpleLabelItem6");
            simpleLabelItem6.DataBindings.Add(new Binding("Text", bsWizardModel, "OrderSumText", true));
            simpleLabelItem6.Location = new Point(461, 0);
            simpleLabelItem6.Name = "simpleLabelItem5";
            simpleLabelItem6.Size = new Size(49, 18);
            simpleLabelItem6.Spacing = new DevExpress.XtraLayout.Utils.Padding(10, 10, 0, 0);
            simpleLabelItem6.TextAlignMode = TextAlignModeItem.AutoSize;
            simpleLabelItem6.TextSize = new Size(25, 14);

            // CheckinWizardPaymentControl
            Appearance.Font = (Font)resources.GetObject("CheckinWizardPaymentControl.Appearance.Font");
            Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            Controls.Add(layoutControl1);
            Controls.Add(layoutControl2);
            Name = "CheckinWizardPaymentControl";

            ((ISupportInitialize)layoutControl1).EndInit();
            layoutControl1.ResumeLayout(false);
            ((ISupportInitialize)bsWizardModel).EndInit();
            ((ISupportInitialize)spinPaymentSum.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup1).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            ((ISupportInitialize)layoutControlItem2).EndInit();
            ((ISupportInitialize)layoutControlItem3).EndInit();
            ((ISupportInitialize)layoutControlItem4).EndInit();
            ((ISupportInitialize)layoutControlItem5).EndInit();
            ((ISupportInitialize)emptySpaceItem4).EndInit();
            ((ISupportInitialize)emptySpaceItem5).EndInit();
            ((ISupportInitialize)layoutControl2).EndInit();
            ((ISupportInitialize)layoutControlGroup5).EndInit();
            ((ISupportInitialize)simpleLabelItem1).EndInit();
            ((ISupportInitialize)simpleLabelItem2).EndInit();
            ((ISupportInitialize)simpleLabelItem4).EndInit();
            ((ISupportInitialize)simpleLabelItem5).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            ((ISupportInitialize)emptySpaceItem2).EndInit();
            ((ISupportInitialize)emptySpaceItem3).EndInit();
            ((ISupportInitialize)lblPaymentText).EndInit();
            ((ISupportInitialize)simpleLabelItem6).EndInit();
            ResumeLayout(false);
        }
    }
}
