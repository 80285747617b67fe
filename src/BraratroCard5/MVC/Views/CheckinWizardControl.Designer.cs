using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Brarovo.Common;
using Brarovo.Framework.Attributes.JetBrains;
using Brarovo.Framework.Common;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common.Helpers;
using FormClosingEventArgs = System.Windows.Forms.FormClosingEventArgs;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views
{
    public sealed class CheckinWizardControl : DevExpress.XtraEditors.XtraForm
    {
        private readonly CheckinWizardModel model;
        private readonly CheckinWizardController controller;

        [NotNull]
        private readonly List<WizardPage> wizardPages = new List<WizardPage>();

        private WizardPage visiblePage;

        private System.ComponentModel.IContainer components;
        public SimpleButton buttonBack;
        private SimpleButton buttonCancel;
        private PanelControl panelControl;
        public SimpleButton buttonNext;

        internal CheckinWizardControl(CheckinWizardModel model, CheckinWizardController controller)
        {
            if (model == null)
                throw new ArgumentNullException("model");
            if (controller == null)
                throw new ArgumentNullException("controller");

            this.model = model;
            this.controller = controller;

            Owner = MainFormInstance.MainForm;

            InitializeComponent();

            controller.Subscribe(OnStepCrashed);
            CreatePages();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                controller.Unsubscribe(OnStepCrashed);

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void CreatePages()
        {
            foreach (CheckinWizardController.StepBase step in controller.Steps)
            {
                var page = WizardPageFactory.CreateStepPage(model, step);

                AddPage(page);
            }
        }

        private void AddPage(WizardPage page)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            wizardPages.Add(page);
        }

        private void Complete()
        {
            // No campaign step became current: the wizard is still at its first step.
            if (model.CurrentStep == CheckinWizardStep.Authorization)
                GuiUtil.ShowInfoMessage(MainFormInstance.MainForm, string.Format(Resources.CheckinWizardNoCampaignsAreActiveFormat, model.RealPaymentType.Name));

            DialogResult = DialogResult.OK;
        }

        private void OnStepCrashed(object sender, CheckinWizardCrashEventArgs e)
        {
			controller.OnStepCrashed(sender, e);

            DialogResult = DialogResult.Cancel;
        }

        private static bool Cancel()
        {
            return GuiUtil.ShowYesNoMessageBox(MainFormInstance.MainForm, Resources.CheckinWizardCancelConfirm) == DialogResult.Yes;
        }

        private void PageChanged()
        {
            buttonBack.Enabled = controller.CurrentStepIndex > 1 && controller.Steps.Skip(1).Take(controller.CurrentStepIndex - 1).Any(step => step.IsActive);
            buttonBack.Visible = wizardPages.Count > 1;
            buttonNext.Enabled = true;
            buttonNext.Text = controller.CurrentStepIndex == wizardPages.Count - 1 ? Resources.CheckinWizardCompleteText : Resources.CheckinWizardForwardText;
            // Deactivate current page
            if (visiblePage != null)
                visiblePage.Visible = false;
            // Activate page for current step
            visiblePage = wizardPages[controller.CurrentStepIndex];
            visiblePage.Dock = DockStyle.Fill;
            visiblePage.Parent = panelControl;
            visiblePage.Visible = true;
            visiblePage.Focus();

            Text = visiblePage.GetPageTitle();
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            if (!controller.Forward())
                return;
            if (!model.Completed)
                PageChanged();
            else
            {
                Complete();
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            if (controller.Back())
                PageChanged();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            if (!Cancel())
                return;

            DialogResult = DialogResult.Cancel;
        }

        private void WizardControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                if (!Cancel())
                    e.Cancel = true;
            }
        }

        private void WizardControl_Shown(object sender, EventArgs e)
        {
            if (VsHelper.IsDesigntime)
                return;

            controller.Start();
            PageChanged();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckinWizardControl));
            this.buttonCancel = new SimpleButton();
            this.buttonNext = new SimpleButton();
            this.buttonBack = new SimpleButton();
            this.panelControl = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            // 
            // panelControl
            // 
            resources.ApplyResources(this.panelControl, "panelControl");
            this.panelControl.BorderStyle = BorderStyles.NoBorder;
            this.panelControl.Name = "panelControl";
            // 
            // CheckinWizardControl
            // 
            this.AcceptButton = this.buttonNext;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelControl);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonBack);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckinWizardControl";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.WizardControl_FormClosing);
            this.Shown += new EventHandler(this.WizardControl_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).EndInit();
            this.ResumeLayout(false);
        }

        public class WizardPage : DevExpress.XtraEditors.XtraUserControl
        {
            [NotNull]
            public virtual string GetPageTitle()
            {
                throw new NotImplementedException("Virtual only for creation through WinFormsDesigner.");
            }
        }
    }
}
