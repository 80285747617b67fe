/*
 * Shows a delivery order's suggestions as a tree, with one fixed root node per suggestion type,
 * and lets a click apply the suggestion under the cursor. Initialize binds the order record and
 * controller, and every rebuild goes through RecreateDynamicArea. In normal mode,
 * RecreateDynamicArea syncs the tree with the order's Suggestions list step by step. In combo
 * mode, it rebuilds the combo root from the order's combo specifications. nodesToSuggestions is
 * the shared link between tree leaves and suggestion objects; clicks, removals and the "already
 * shown" check all read it. A full-size label is raised above the tree whenever nothing can be
 * shown.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5.Data;
using Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Products;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI.Common;

#endregion

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.PaymentItems.BraratroCard5
{
    public class DynamicBraratroCard5Panel : UserControl
    {
        #region Constructors

        /// <summary>
        /// The root nodes are appended in this order, and that order is their display order. Each
        /// root is keyed by its exact suggestion type, so a non-upsale suggestion whose runtime
        /// type is not one of these six has no root to go under. The availability check runs at
        /// once; because supported starts false, the panel first shows the unavailable text.
        /// </summary>
        public DynamicBraratroCard5Panel()
        {
            InitializeComponent();
            dynamicPanelEmptyLabel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            Controls.Add(dynamicPanelEmptyLabel);

            Func<string, Type, TreeListNode> appendRootItem = (label, type) =>
                {
                    var node = suggestionsTreeList.AppendNode(new object[] { label }, null);
                    rootNodes.Add(type, node);
                    return node;
                };
            presentRoot = appendRootItem(Resources.DynamicSuggestionsGift, typeof(GiftSuggestion));
            appendRootItem(Resources.DynamicSuggestionsAssembleCombo, typeof(AssembleComboSuggestion));
            appendRootItem(Resources.DynamicSuggestionsAddForCombo, typeof(ComboBuilderSuggestion));
            appendRootItem(Resources.DynamicSuggestionsAdvice, typeof(AdviceSuggestion));
            upsaleRoot = appendRootItem(Resources.DynamicSuggestionsUpsale, typeof(UpsaleProductSuggestion));
            createComboRoot = appendRootItem(Resources.DynamicSuggestionsAddCombo, typeof(BaseComboSuggestion));

            UpdateDynamicPanelAvailability();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Docked to fill like the tree, so which of the two is visible depends only on which one
        /// was last brought to front.
        /// </summary>
        private readonly LabelControl dynamicPanelEmptyLabel =
            new LabelControl { AutoSizeMode = LabelAutoSizeMode.Horizontal, Dock = DockStyle.Fill };

        /// <summary>
        /// Holds only leaf nodes; root and upsale group nodes are never added, which is how clicks
        /// and removals tell them apart from real suggestions.
        /// </summary>
        private readonly Dictionary<TreeListNode, DynamicSuggestion> nodesToSuggestions =
            new Dictionary<TreeListNode, DynamicSuggestion>();

        /// <summary>
        /// Upsale group nodes under upsaleRoot, keyed by SuggestionText, so upsale suggestions with
        /// equal text share one group.
        /// </summary>
        private readonly Dictionary<string, TreeListNode> upsaleGroups =
            new Dictionary<string, TreeListNode>();

        private readonly Dictionary<Type, TreeListNode> rootNodes =
            new Dictionary<Type, TreeListNode>();

        private readonly TreeListNode presentRoot;
        private readonly TreeListNode upsaleRoot;
        private readonly TreeListNode createComboRoot;

        private DeliveryOrderEditRecord editDelivery;
        private DeliveryEditController deliveryController;

        private bool showCombos;
        private bool supported;

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter rebuilds even when the value does not change.
        /// </summary>
        public bool ShowCombos
        {
            get { return showCombos; }
            set
            {
                showCombos = value;
                RecreateDynamicArea();
            }
        }

        public bool Supported
        {
            get
            {
                return supported;
            }
            // Turning support off hides the roots and shows the unavailable text; nodes and
            // mappings stay, and a later true rebuilds from them.
            set
            {
                supported = value;
                Enabled = value;
                if (value)
                {
                    RecreateDynamicArea();
                }
                else
                {
                    rootNodes.ForEach(n => n.Value.Visible = false);
                    UpdateDynamicPanelAvailability();
                }
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Must run before any rebuild can take effect, since RecreateDynamicArea returns early
        /// while editDelivery is null.
        /// </summary>
        internal void Initialize(DeliveryEditController deliveryController, DeliveryOrderEditRecord editRecord)
        {
            editDelivery = editRecord;
            this.deliveryController = deliveryController;
            
            // Each list triggers a rebuild only in the mode that displays it: suggestion changes
            // in normal mode, combo specification changes in combo mode.
            editDelivery.Suggestions.ListChanged += (s, e) =>
            {
                if (!showCombos)
                    this.InvokeIfNeeded(RecreateDynamicArea);
            };
            editDelivery.ComboSpecifications.ListChanged += (s, e) =>
            {
                if (showCombos)
                    this.InvokeIfNeeded(RecreateDynamicArea);
            };

            deliveryController.OnBraratroCard5DependentPropertyChanged(editRecord, false);
            RecreateDynamicArea();
        }

        /// <summary>
        /// Does nothing until Initialize has run and Supported is true. Node edits are batched
        /// between BeginUnboundLoad and EndUnboundLoad. Root visibility and expansion are then set
        /// again after every rebuild.
        /// </summary>
        internal void RecreateDynamicArea()
        {
            var dynamicSuggestions = suggestionsTreeList;
            if (editDelivery == null)
                return;
            if (!Supported)
                return;

            dynamicSuggestions.BeginUnboundLoad();

            var newUpsaleGroups = new List<TreeListNode>();
            if (showCombos)
            {
                RecreateComboArea();
            }
            else
            {
                var suggestions = editDelivery.Suggestions.ToList();

                // первым делом удаляем старые подсказки
                var removedNodes = new List<TreeListNode>();
                // Nodes left under createComboRoot from combo mode are also dropped here, even
                // when their suggestion is still in the list. The dictionary itself is only
                // changed after the loop, because removing entries while enumerating it would
                // throw.
                foreach (var nodeSuggestion in nodesToSuggestions.Where(n => !suggestions.Contains(n.Value) || n.Key.ParentNode == createComboRoot))
                {
                    var removedNode = nodeSuggestion.Key;
                    removedNodes.Add(removedNode);
                    var parent = removedNode.ParentNode;
                    parent.Nodes.Remove(removedNode);
                    // An emptied parent that is not a root must be an upsale group. It is also
                    // removed from upsaleGroups, so a later suggestion with the same text creates
                    // a fresh group.
                    if (parent.Nodes.IsEmpty() && !rootNodes.Values.Contains(parent))
                    {
                        parent.ParentNode.Nodes.Remove(parent);
                        if (upsaleGroups.ContainsValue(parent))
                        {
                            var x = upsaleGroups.First(kvp => kvp.Value == parent).Key;
                            upsaleGroups.Remove(x);
                        }
                    }
                }
                removedNodes.ForEach(rn => nodesToSuggestions.Remove(rn));

                // потом все добавляем то чего еще нет
                var newSuggestions = suggestions.Where(s => !nodesToSuggestions.ContainsValue(s)).Memoize();
                newSuggestions.Where(s => !(s is UpsaleProductSuggestion)).ForEach(AddSuggestion);
                foreach (var us in newSuggestions.OfType<UpsaleProductSuggestion>())
                {
                    TreeListNode group;
                    // For example, two new upsale suggestions with the text "A": the first creates
                    // group "A" and marks it as new, and the second reuses it.
                    if (upsaleGroups.ContainsKey(us.SuggestionText))
                    {
                        group = upsaleGroups[us.SuggestionText];
                    }
                    else
                    {
                        group = suggestionsTreeList.AppendNode(new object[] { us.SuggestionText }, upsaleRoot);
                        upsaleGroups.Add(us.SuggestionText, group);
                        newUpsaleGroups.Add(group);
                    }
                    AddSuggestion(us, group);
                }
            }
            suggestionsTreeList.EndUnboundLoad();
            suggestionsTreeList.ExpandAll();
            foreach (var treeListNode in rootNodes.Values)
            {
                // In combo mode only createComboRoot qualifies; otherwise every root except
                // createComboRoot does. A qualifying root with no children is still hidden.
                var showRoot = showCombos == (treeListNode == createComboRoot);
                treeListNode.Visible = showRoot && treeListNode.Nodes.Any();
            }

            // ExpandAll has just opened everything, so only groups created in this pass end up
            // collapsed; groups that already existed stay open.
            foreach (var treeListNode in newUpsaleGroups)
            {
                treeListNode.Expanded = false;
            }
            // The gift root opens only when it holds exactly one gift; with zero or two or more,
            // it stays collapsed.
            presentRoot.Expanded = presentRoot.Nodes.Count == 1;

            UpdateDynamicPanelAvailability();
        }

        #endregion

        #region Private Methods

        private void AddSuggestion(DynamicSuggestion suggestion)
        {
            var newNode = suggestionsTreeList.AppendNode(new object[] { suggestion.Text },
                rootNodes[suggestion.GetType()]);
            nodesToSuggestions.Add(newNode, suggestion);
        }

        private void AddSuggestion(DynamicSuggestion suggestion, TreeListNode parentNode)
        {
            var newNode = suggestionsTreeList.AppendNode(new object[] { suggestion.Text }, parentNode);
            nodesToSuggestions.Add(newNode, suggestion);
        }

        /// <summary>
        /// Unsupported takes priority over empty. When every root is hidden, the label text depends
        /// on the mode.
        /// </summary>
        private void UpdateDynamicPanelAvailability()
        {
            if (!Supported)
            {
                dynamicPanelEmptyLabel.BringToFront();
                dynamicPanelEmptyLabel.Text = string.Format(Resources.IikoCard5UnavailableForTerminal, "braratroCard");
            }
            else if (rootNodes.Values.All(i => !i.Visible))
            {
                dynamicPanelEmptyLabel.BringToFront();
                dynamicPanelEmptyLabel.Text = showCombos ? Resources.NoAvailableCombos : Resources.NoPromts;
            }
            else
            {
                suggestionsTreeList.BringToFront();
            }
        }

        /// <summary>
        /// Rebuilds the combo root from scratch every time: old leaves and their mappings are
        /// cleared first, then one leaf is added per combo specification whose edit model is
        /// correct.
        /// </summary>
        private void RecreateComboArea()
        {
            var allProducts = EntityManager.INSTANCE.GetAllNotDeleted<Product>();
            foreach (TreeListNode node in createComboRoot.Nodes)
                nodesToSuggestions.Remove(node);
            createComboRoot.Nodes.Clear();

            // применяем фильтр к набору блюд
            // The filter is built with no modifier schema and no product scale, so only
            // order-level matching applies to the product list.
            var productFilter = new DeliveryProductFilter(editDelivery, null, null);
            var filteredProducts = allProducts.Where(p => productFilter.IsMatch(p)).ToList();

            foreach (var cs in editDelivery.ComboSpecifications.ToList())
            {
                // если комбо уже было создано
                var baseComboSuggestion =
                    editDelivery.Suggestions.OfType<BaseComboSuggestion>()
                        .FirstOrDefault(s => s.ComboId == cs.SourceActionId);
                // If a BaseComboSuggestion with a matching ComboId is already in the order, that
                // same instance is shown instead of a new one. Normal mode later removes this leaf
                // through the createComboRoot check.
                var programId = editDelivery.ProgramIdByCombo.GetOrDefault(cs);
                var model = new ComboEditModel(cs, programId, filteredProducts, null);
                if (!model.IsCorrect)
                    continue;

                var suggestion = (DynamicSuggestion)baseComboSuggestion
                                 ?? BaseComboSuggestion.CreateSuggestion(model);
                AddSuggestion(suggestion, createComboRoot);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only a call whose sender is not the tree gets past the guard; the button handler below
        /// is such a caller.
        /// </summary>
        private void suggestionsTreeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var info = suggestionsTreeList.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));

            // Clicks on root or group nodes have no mapped suggestion and are ignored. A single
            // click already applies the suggestion, so a double click on the tree itself is ignored.
            if (sender == suggestionsTreeList)
                return;
            if (info.Node != null && nodesToSuggestions.ContainsKey(info.Node))
            {
                nodesToSuggestions[info.Node].Select(deliveryController, editDelivery);
            }
        }

        /// <summary>
        /// Forwards to the double-click handler; the sender here is the repository button, so that
        /// handler does not return early.
        /// </summary>
        private void selectButton_Click(object sender, EventArgs e)
        {
            suggestionsTreeList_MouseDoubleClick(sender, e as MouseEventArgs);
        }

        /// <summary>
        /// Root and group nodes have no mapping, so clicking them does nothing.
        /// </summary>
        private void suggestionsTreeList_MouseClick(object sender, MouseEventArgs e)
        {
            var info = suggestionsTreeList.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
            if (info.Node != null && nodesToSuggestions.ContainsKey(info.Node))
            {
                nodesToSuggestions[info.Node].Select(deliveryController, editDelivery);
            }
        }

        /// <summary>
        /// Cancels every editor, which keeps the tree read-only, so clicks only apply suggestions.
        /// </summary>
        private void suggestionsTreeList_ShowingEditor(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        #endregion

        #region Windows Forms Designer Generated Code

        /// <summary>
        /// Disposes designer components only on explicit disposal, then defers to the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.suggestionsTreeList = new TreeList();
            this.textCol = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.selectButton = new RepositoryItemButtonEdit();
            this.repositoryItemMemoEdit1 = new RepositoryItemMemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.suggestionsTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // suggestionsTreeList
            // 
            this.suggestionsTreeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.textCol});
            this.suggestionsTreeList.Dock = DockStyle.Fill;
            this.suggestionsTreeList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.suggestionsTreeList.Location = new System.Drawing.Point(0, 0);
            this.suggestionsTreeList.Name = "suggestionsTreeList";
            this.suggestionsTreeList.OptionsBehavior.AllowQuickHideColumns = false;
            this.suggestionsTreeList.OptionsBehavior.AutoChangeParent = false;
            this.suggestionsTreeList.OptionsBehavior.ImmediateEditor = false;
            this.suggestionsTreeList.OptionsView.ShowColumns = false;
            this.suggestionsTreeList.OptionsView.ShowHorzLines = false;
            this.suggestionsTreeList.OptionsView.ShowVertLines = false;
            this.suggestionsTreeList.RepositoryItems.AddRange(new RepositoryItem[] {
            this.selectButton,
            this.repositoryItemMemoEdit1});
            this.suggestionsTreeList.ShowingEditor += this.suggestionsTreeList_ShowingEditor;
            this.suggestionsTreeList.MouseClick += this.suggestionsTreeList_MouseClick;
            this.suggestionsTreeList.MouseDoubleClick += this.suggestionsTreeList_MouseDoubleClick;
            this.suggestionsTreeList.Size = new System.Drawing.Size(382, 332);
            this.suggestionsTreeList.TabIndex = 0;
            // 
            // textCol
            // 
            this.textCol.ColumnEdit = repositoryItemMemoEdit1;
            this.textCol.FieldName = "Text";
            this.textCol.Name = "textCol";
            this.textCol.OptionsColumn.AllowEdit = false;
            this.textCol.Visible = true;
            this.textCol.VisibleIndex = 0;
            this.textCol.Width = 100;
            // 
            // selectButton
            // 
            this.selectButton.AutoHeight = false;
            this.selectButton.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Добавить", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), new DevExpress.Utils.SerializableAppearanceObject(), "", null, null, true)});
            this.selectButton.Name = "selectButton";
            this.selectButton.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.selectButton.Click += this.selectButton_Click;
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // DynamicBraratroCard5Panel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.suggestionsTreeList);
            this.Name = "DynamicBraratroCard5Panel";
            this.Size = new System.Drawing.Size(382, 332);
            ((System.ComponentModel.ISupportInitialize)(this.suggestionsTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selectButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private TreeList suggestionsTreeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn textCol;
        private RepositoryItemButtonEdit selectButton;
        private RepositoryItemMemoEdit repositoryItemMemoEdit1;
        #endregion
    }
}
