/*
 * A dialog for setting quantities of suggested products in a marketing campaign. The constructor
 * binds the given products to a tree list, where Id and ParentId form the hierarchy. The add and
 * remove cell buttons change Amount on the focused row's record. OK and Cancel set DialogResult
 * and close, and Products holds the edited records.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
	internal class ChooseProductsForm : DevExpress.XtraEditors.XtraForm
	{
		private IContainer components;
		private PanelControl panelHeader;
		private PanelControl panelFooter;
		private PanelControl panelData;
		private LabelControl labelGreetingText;
		private LabelControl labelMarketingCampaignName;
		private SimpleButton buttonOk;
		private SimpleButton buttonCancel;
		private TreeList listProducts;
		private TreeListColumn colProduct;
		private TreeListColumn colPrice;
		private TreeListColumn colCount;
		private TreeListColumn colAdd;
		private RepositoryItemButtonEdit buttonAdd;
		private TreeListColumn colRemove;
		private RepositoryItemButtonEdit buttonRemove;
		private TreeListColumn colSum;
		private RepositoryItemSpinEdit spinEditCount;

		public ChooseProductsForm(IList<SuggestedProductModel> products, string marketingCampaignName)
		{
			InitializeComponent();
			// Wrapping in a BindingList lets the tree list react to list changes.
			Products = new BindingList<SuggestedProductModel>(products);
			labelMarketingCampaignName.Text = marketingCampaignName;
			listProducts.DataSource = Products;
		}

		public BindingList<SuggestedProductModel> Products { get; private set; }

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonAdd_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The button click focuses its row first, so the focused node is the row whose button
			// was pressed.
			listProducts.GetRecord<SuggestedProductModel>(listProducts.FocusedNode).Amount++;
		}

		private void buttonRemove_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			listProducts.GetRecord<SuggestedProductModel>(listProducts.FocusedNode).Amount--;
		}

		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on explicit disposal, not on the finalizer path.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Columns bind to the model's Name, Price, Amount and Sum fields, and only the quantity
		/// and button columns stay editable.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ChooseProductsForm));
			SerializableAppearanceObject appearanceAdd = new SerializableAppearanceObject();
			SerializableAppearanceObject appearanceRemove = new SerializableAppearanceObject();
			panelHeader = new PanelControl();
			labelMarketingCampaignName = new LabelControl();
			labelGreetingText = new LabelControl();
			panelFooter = new PanelControl();
			buttonOk = new SimpleButton();
			buttonCancel = new SimpleButton();
			panelData = new PanelControl();
			listProducts = new TreeList();
			colProduct = new TreeListColumn();
			colPrice = new TreeListColumn();
			colCount = new TreeListColumn();
			colAdd = new TreeListColumn();
			buttonAdd = new RepositoryItemButtonEdit();
			colRemove = new TreeListColumn();
			buttonRemove = new RepositoryItemButtonEdit();
			colSum = new TreeListColumn();
			spinEditCount = new RepositoryItemSpinEdit();
			((ISupportInitialize)panelHeader).BeginInit();
			panelHeader.SuspendLayout();
			((ISupportInitialize)panelFooter).BeginInit();
			panelFooter.SuspendLayout();
			((ISupportInitialize)panelData).BeginInit();
			panelData.SuspendLayout();
			((ISupportInitialize)listProducts).BeginInit();
			((ISupportInitialize)buttonAdd).BeginInit();
			((ISupportInitialize)buttonRemove).BeginInit();
			((ISupportInitialize)spinEditCount).BeginInit();
			SuspendLayout();
			// panelHeader
			panelHeader.BorderStyle = BorderStyles.NoBorder;
			panelHeader.Controls.Add(labelMarketingCampaignName);
			panelHeader.Controls.Add(labelGreetingText);
			resources.ApplyResources(panelHeader, "panelHeader");
			panelHeader.Name = "panelHeader";
			// labelMarketingCampaignName
			labelMarketingCampaignName.Appearance.BackColor = (Color)resources.GetObject("labelMarketingCampaignName.Appearance.BackColor");
			labelMarketingCampaignName.Appearance.Font = (Font)resources.GetObject("labelMarketingCampaignName.Appearance.Font");
			labelMarketingCampaignName.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			resources.ApplyResources(labelMarketingCampaignName, "labelMarketingCampaignName");
			labelMarketingCampaignName.Name = "labelMarketingCampaignName";
			// labelGreetingText
			labelGreetingText.Appearance.BackColor = (Color)resources.GetObject("labelGreetingText.Appearance.BackColor");
			labelGreetingText.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			resources.ApplyResources(labelGreetingText, "labelGreetingText");
			labelGreetingText.Name = "labelGreetingText";
			// panelFooter
			panelFooter.Appearance.Options.UseBackColor = true;
			panelFooter.BorderStyle = BorderStyles.NoBorder;
			panelFooter.Controls.Add(buttonOk);
			panelFooter.Controls.Add(buttonCancel);
			resources.ApplyResources(panelFooter, "panelFooter");
			panelFooter.Name = "panelFooter";
			// buttonOk
			resources.ApplyResources(buttonOk, "buttonOk");
			buttonOk.Name = "buttonOk";
			buttonOk.Click += new System.EventHandler(buttonOk_Click);
			// buttonCancel
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Click += new System.EventHandler(buttonCancel_Click);
			// panelData
			panelData.BorderStyle = BorderStyles.NoBorder;
			panelData.Controls.Add(listProducts);
			resources.ApplyResources(panelData, "panelData");
			panelData.Name = "panelData";
			// listProducts
			listProducts.Columns.AddRange(new TreeListColumn[] { colProduct, colPrice, colCount, colAdd, colRemove, colSum });
			resources.ApplyResources(listProducts, "listProducts");
			listProducts.KeyFieldName = "Id";
			listProducts.Name = "listProducts";
			listProducts.ParentFieldName = "ParentId";
			listProducts.RepositoryItems.AddRange(new RepositoryItem[] { spinEditCount, buttonAdd, buttonRemove });
			// colProduct
			resources.ApplyResources(colProduct, "colProduct");
			colProduct.FieldName = "Name";
			colProduct.Name = "colProduct";
			colProduct.OptionsColumn.AllowEdit = false;
			colProduct.OptionsColumn.AllowSort = false;
			colProduct.OptionsColumn.ReadOnly = true;
			// colPrice
			resources.ApplyResources(colPrice, "colPrice");
			colPrice.FieldName = "Price";
			colPrice.Format.FormatType = FormatType.Numeric;
			colPrice.Name = "colPrice";
			colPrice.OptionsColumn.AllowEdit = false;
			colPrice.OptionsColumn.AllowSort = false;
			colPrice.OptionsColumn.ReadOnly = true;
			// colCount
			colCount.AppearanceCell.BackColor = (Color)resources.GetObject("colCount.AppearanceCell.BackColor");
			colCount.AppearanceCell.Options.UseBackColor = true;
			colCount.AppearanceHeader.Font = (Font)resources.GetObject("colCount.AppearanceHeader.Font");
			colCount.AppearanceHeader.Options.UseFont = true;
			resources.ApplyResources(colCount, "colCount");
			colCount.FieldName = "Amount";
			colCount.Format.FormatType = FormatType.Numeric;
			colCount.Name = "colCount";
			colCount.OptionsColumn.AllowSort = false;
			// colAdd
			resources.ApplyResources(colAdd, "colAdd");
			colAdd.ColumnEdit = buttonAdd;
			colAdd.FieldName = "Добавить";
			colAdd.Name = "colAdd";
			colAdd.OptionsColumn.AllowSort = false;
			// buttonAdd
			resources.ApplyResources(buttonAdd, "buttonAdd");
			buttonAdd.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(
					(ButtonPredefines)resources.GetObject("buttonAdd.Buttons"),
					resources.GetString("buttonAdd.Buttons1"),
					(int)resources.GetObject("buttonAdd.Buttons2"),
					(bool)resources.GetObject("buttonAdd.Buttons3"),
					(bool)resources.GetObject("buttonAdd.Buttons4"),
					(bool)resources.GetObject("buttonAdd.Buttons5"),
					(ImageLocation)resources.GetObject("buttonAdd.Buttons6"),
					(Image)resources.GetObject("buttonAdd.Buttons7"),
					new KeyShortcut(Keys.None),
					appearanceAdd,
					resources.GetString("buttonAdd.Buttons8"),
					resources.GetObject("buttonAdd.Buttons9"),
					(SuperToolTip)resources.GetObject("buttonAdd.Buttons10"),
					(bool)resources.GetObject("buttonAdd.Buttons11"))
			});
			buttonAdd.Name = "buttonAdd";
			buttonAdd.TextEditStyle = TextEditStyles.HideTextEditor;
			buttonAdd.ButtonClick += new ButtonPressedEventHandler(buttonAdd_ButtonClick);
			// colRemove
			resources.ApplyResources(colRemove, "colRemove");
			colRemove.ColumnEdit = buttonRemove;
			colRemove.FieldName = "Убрать";
			colRemove.Name = "colRemove";
			colRemove.OptionsColumn.AllowSort = false;
			// buttonRemove
			resources.ApplyResources(buttonRemove, "buttonRemove");
			buttonRemove.Buttons.AddRange(new EditorButton[]
			{
				new EditorButton(
					(ButtonPredefines)resources.GetObject("buttonRemove.Buttons"),
					resources.GetString("buttonRemove.Buttons1"),
					(int)resources.GetObject("buttonRemove.Buttons2"),
					(bool)resources.GetObject("buttonRemove.Buttons3"),
					(bool)resources.GetObject("buttonRemove.Buttons4"),
					(bool)resources.GetObject("buttonRemove.Buttons5"),
					(ImageLocation)resources.GetObject("buttonRemove.Buttons6"),
					(Image)resources.GetObject("buttonRemove.Buttons7"),
					new KeyShortcut(Keys.None),
					appearanceRemove,
					resources.GetString("buttonRemove.Buttons8"),
					resources.GetObject("buttonRemove.Buttons9"),
					(SuperToolTip)resources.GetObject("buttonRemove.Buttons10"),
					(bool)resources.GetObject("buttonRemove.Buttons11"))
			});
			buttonRemove.Name = "buttonRemove";
			buttonRemove.TextEditStyle = TextEditStyles.HideTextEditor;
			buttonRemove.ButtonClick += new ButtonPressedEventHandler(buttonRemove_ButtonClick);
			// colSum
			resources.ApplyResources(colSum, "colSum");
			colSum.FieldName = "Sum";
			colSum.Format.FormatType = FormatType.Numeric;
			colSum.Name = "colSum";
			colSum.OptionsColumn.AllowEdit = false;
			colSum.OptionsColumn.AllowSort = false;
			colSum.OptionsColumn.ReadOnly = true;
			// spinEditCount
			resources.ApplyResources(spinEditCount, "spinEditCount");
			spinEditCount.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			spinEditCount.DisplayFormat.FormatString = "n0";
			spinEditCount.DisplayFormat.FormatType = FormatType.Numeric;
			spinEditCount.EditFormat.FormatString = "n0";
			spinEditCount.EditFormat.FormatType = FormatType.Numeric;
			spinEditCount.Mask.EditMask = resources.GetString("spinEditCount.Mask.EditMask");
			spinEditCount.Name = "spinEditCount";
			// ChooseProductsForm
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(panelData);
			Controls.Add(panelFooter);
			Controls.Add(panelHeader);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ChooseProductsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			((ISupportInitialize)panelHeader).EndInit();
			panelHeader.ResumeLayout(false);
			((ISupportInitialize)panelFooter).EndInit();
			panelFooter.ResumeLayout(false);
			((ISupportInitialize)panelData).EndInit();
			panelData.ResumeLayout(false);
			((ISupportInitialize)listProducts).EndInit();
			((ISupportInitialize)buttonAdd).EndInit();
			((ISupportInitialize)buttonRemove).EndInit();
			((ISupportInitialize)spinEditCount).EndInit();
			ResumeLayout(false);
		}
	}
}
