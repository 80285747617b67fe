namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.IikoCard5
{
    partial class ComboBuilderForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelHeader;
        private DevExpress.XtraEditors.PanelControl panelFooter;
        private DevExpress.XtraEditors.PanelControl panelData;
        private DevExpress.XtraEditors.LabelControl labelGreetingText;
        private DevExpress.XtraEditors.LabelControl labelMarketingCampaignName;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private System.Windows.Forms.FlowLayoutPanel groupsPanel;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers.DeliveryOrderModifersControl deliveryOrderModifersControl1;
        private DevExpress.XtraEditors.SimpleButton splitOrConcatButton;
        private DevExpress.XtraEditors.SimpleButton buttonModifers;
        private DevExpress.XtraEditors.LabelControl sumLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComboBuilderForm));
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.groupsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.deliveryOrderModifersControl1 = new Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers.DeliveryOrderModifersControl();
            this.panelHeader = new DevExpress.XtraEditors.PanelControl();
            this.sumLabel = new DevExpress.XtraEditors.LabelControl();
            this.labelMarketingCampaignName = new DevExpress.XtraEditors.LabelControl();
            this.labelGreetingText = new DevExpress.XtraEditors.LabelControl();
            this.panelFooter = new DevExpress.XtraEditors.PanelControl();
            this.splitOrConcatButton = new DevExpress.XtraEditors.SimpleButton();
            this.buttonModifers = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.panelData = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).BeginInit();
            this.panelHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).BeginInit();
            this.panelFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelData)).BeginInit();
            this.panelData.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainerControl1
            // 
            resources.ApplyResources(this.splitContainerControl1, "splitContainerControl1");
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.groupsPanel);
            this.splitContainerControl1.Panel2.Controls.Add(this.deliveryOrderModifersControl1);
            this.splitContainerControl1.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            this.splitContainerControl1.SplitterPosition = 0;
            // 
            // groupsPanel
            // 
            resources.ApplyResources(this.groupsPanel, "groupsPanel");
            this.groupsPanel.Name = "groupsPanel";
            // 
            // deliveryOrderModifersControl1
            // 
            resources.ApplyResources(this.deliveryOrderModifersControl1, "deliveryOrderModifersControl1");
            this.deliveryOrderModifersControl1.Name = "deliveryOrderModifersControl1";
            // 
            // panelHeader
            // 
            this.panelHeader.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelHeader.Controls.Add(this.sumLabel);
            this.panelHeader.Controls.Add(this.labelMarketingCampaignName);
            this.panelHeader.Controls.Add(this.labelGreetingText);
            resources.ApplyResources(this.panelHeader, "panelHeader");
            this.panelHeader.Name = "panelHeader";
            // 
            // sumLabel
            // 
            resources.ApplyResources(this.sumLabel, "sumLabel");
            this.sumLabel.Name = "sumLabel";
            // 
            // labelMarketingCampaignName
            // 
            this.labelMarketingCampaignName.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelMarketingCampaignName.Appearance.BackColor")));
            this.labelMarketingCampaignName.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelMarketingCampaignName.Appearance.Font")));
            this.labelMarketingCampaignName.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelMarketingCampaignName, "labelMarketingCampaignName");
            this.labelMarketingCampaignName.Name = "labelMarketingCampaignName";
            // 
            // labelGreetingText
            // 
            this.labelGreetingText.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("labelGreetingText.Appearance.BackColor")));
            this.labelGreetingText.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.labelGreetingText, "labelGreetingText");
            this.labelGreetingText.Name = "labelGreetingText";
            // 
            // panelFooter
            // 
            this.panelFooter.Appearance.Options.UseBackColor = true;
            this.panelFooter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelFooter.Controls.Add(this.splitOrConcatButton);
            this.panelFooter.Controls.Add(this.buttonModifers);
            this.panelFooter.Controls.Add(this.buttonOk);
            this.panelFooter.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelFooter, "panelFooter");
            this.panelFooter.Name = "panelFooter";
            // 
            // splitOrConcatButton
            // 
            resources.ApplyResources(this.splitOrConcatButton, "splitOrConcatButton");
            this.splitOrConcatButton.Name = "splitOrConcatButton";
            this.splitOrConcatButton.Click += new System.EventHandler(this.splitOrConcatButton_Click);
            // 
            // buttonModifers
            // 
            resources.ApplyResources(this.buttonModifers, "buttonModifers");
            this.buttonModifers.Name = "buttonModifers";
            this.buttonModifers.TabStop = false;
            this.buttonModifers.Click += new System.EventHandler(this.buttonModifers_Click);
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // panelData
            // 
            this.panelData.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelData.Controls.Add(this.splitContainerControl1);
            resources.ApplyResources(this.panelData, "panelData");
            this.panelData.Name = "panelData";
            // 
            // ComboBuilderForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelData);
            this.Controls.Add(this.panelFooter);
            this.Controls.Add(this.panelHeader);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComboBuilderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).EndInit();
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).EndInit();
            this.panelFooter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelData)).EndInit();
            this.panelData.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
