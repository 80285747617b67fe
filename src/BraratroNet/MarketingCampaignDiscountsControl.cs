/*
 * Read-only wizard page that lists the model's Discounts in a grid with name, discount text and
 * bill comment, and shows TotalDiscountText in a label docked below. The grid reads through a
 * child BindingSource on the Discounts member of the page's source, so it follows whatever object
 * that source is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
    /// <summary>
    /// Страница скидок маркетинговых акций заказа.
    /// </summary>
    internal sealed class MarketingCampaignDiscountsControl : BraratroNetWizardControl.WizardPage
    {
        private readonly BraratroNetWizardModel model;

        private GridControl gridDiscounts;
        private GridView gridViewDiscounts;
        private GridColumn colName;
        private GridColumn colTotalDiscount;
        private GridColumn colBillComment;
        private LabelControl lblTotalDiscount;
        private BindingSource bindingSource;

        public MarketingCampaignDiscountsControl(BraratroNetWizardModel model)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            this.model = model;
            InitializeComponent();
            // Replacing the design-time type with the instance points both the label and the child
            // source over Discounts at this model.
            bindingSource.DataSource = model;
        }

        public override string GetPageTitle()
        {
            return string.Format(Resources.WizardPageDiscountsTitleFormat, model.RealPaymentType.Name);
        }

        private void InitializeComponent()
        {
            bindingSource = new BindingSource();
            gridDiscounts = new GridControl();
            gridViewDiscounts = new GridView();
            colName = new GridColumn();
            colTotalDiscount = new GridColumn();
            colBillComment = new GridColumn();
            lblTotalDiscount = new LabelControl();
            SuspendLayout();
            // 
            // bindingSource
            // 
            bindingSource.DataSource = typeof(BraratroNetWizardModel);
            // 
            // gridDiscounts
            // 
            gridDiscounts.DataSource = new BindingSource(bindingSource, "Discounts");
            gridDiscounts.Dock = DockStyle.Fill;
            gridDiscounts.MainView = gridViewDiscounts;
            gridDiscounts.Name = "gridDiscounts";
            // 
            // gridViewDiscounts
            // 
            gridViewDiscounts.Columns.AddRange(new[] { colName, colTotalDiscount, colBillComment });
            gridViewDiscounts.GridControl = gridDiscounts;
            gridViewDiscounts.Name = "gridViewDiscounts";
            gridViewDiscounts.OptionsBehavior.Editable = false;
            // 
            // colName
            // 
            colName.Caption = "Campaign";
            colName.FieldName = "Name";
            colName.Name = "colName";
            colName.Visible = true;
            // 
            // colTotalDiscount
            // 
            colTotalDiscount.Caption = "Discount";
            colTotalDiscount.FieldName = "TotalDiscountText";
            colTotalDiscount.Name = "colTotalDiscount";
            colTotalDiscount.Visible = true;
            // 
            // colBillComment
            // 
            colBillComment.Caption = "Bill comment";
            colBillComment.FieldName = "BillComment";
            colBillComment.Name = "colBillComment";
            colBillComment.Visible = true;
            // 
            // lblTotalDiscount
            // 
            lblTotalDiscount.DataBindings.Add(new Binding("Text", bindingSource, "TotalDiscountText", true));
            lblTotalDiscount.Dock = DockStyle.Bottom;
            lblTotalDiscount.Name = "lblTotalDiscount";
            // 
            // MarketingCampaignDiscountsControl
            // 
            Controls.Add(gridDiscounts);
            Controls.Add(lblTotalDiscount);
            Name = "MarketingCampaignDiscountsControl";
            Size = new Size(483, 300);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
