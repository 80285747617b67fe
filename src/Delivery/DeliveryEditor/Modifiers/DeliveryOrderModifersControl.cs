/*
 * Lets the user edit the modifiers of one delivery order item through a ModifiersEditViewModel,
 * shown in three trees: common modifiers, top product modifiers and bottom product modifiers. Init
 * must run before anything else, because it binds the view model and stores the controller. The
 * three trees share one set of event handlers. Each handler finds its tree from the sender and
 * checks columns against arrays that hold the matching column of all three trees. SplitOrConcat,
 * ValidateModel and Cancel hand the view model to the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Modifiers
{
    /// <summary>
    /// Контрол для ввода модификаторов
    /// </summary>
    partial class DeliveryOrderModifersControl : UserControl
    {
        /// <summary>
        /// Set only by Init; until then SplitOrConcat, ValidateModel and Cancel dereference null.
        /// </summary>
        private DeliveryOrderModifiersController controller;

        /// <summary>
        /// Assigned only in Init; ExpandGroups and the public methods read it and need it set.
        /// </summary>
        public ModifiersEditViewModel ViewModel { get; private set; }

        public DeliveryOrderModifersControl()
        {
            InitializeComponent();
        }

        public void Init(ModifiersEditViewModel data, DeliveryOrderModifiersController modifiersController)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (modifiersController == null)
                throw new ArgumentNullException("modifiersController");

            controller = modifiersController;

            ViewModel = data;
            // Replacing the design-time type with this instance makes every binding source chained
            // to bindingSource read from the same object.
            bindingSource.DataSource = data;
            // The error provider shows the errors reported by whatever object bindingSource
            // currently holds.
            errorProvider.DataSource = bindingSource;
            // Mono's BindingSource drops a DataMember given while it initializes, so the lists over
            // bindingSource are pointed at their members again.
            availableSizesBindingSource.DataMember = "AvailableSizes";
            commonItemsBindingSource.DataMember = "CommonModifiers";
            topProductSpecificModifiersBindingSource.DataMember = "TopProductSpecificModifiers";
            bottomProductSpecificModifiersBindingSource.DataMember = "BottomProductSpecificModifiers";
            availableProductsForPieceBindingSource.DataMember = "AvailableProductsForPiece";

            // When the view model reports changed modifier lists, groups in all three trees are
            // expanded again.
            ViewModel.ModifiersChanged += ExpandGroups;

            // Editing is only ever switched off here; if AllowEditModifiers is true, the trees
            // keep their designer setting.
            if (!data.AllowEditModifiers)
            {
                treeListCommonModifers.OptionsBehavior.Editable = false;
                treeListBottomProductModifiers.OptionsBehavior.Editable = false;
                treeListTopProductModifiers.OptionsBehavior.Editable = false;
            }
        }

        /// <summary>
        /// Needs ViewModel set and all three lists non-null, otherwise ExpandGroupsInternal throws.
        /// </summary>
        internal void ExpandGroups()
        {
            ExpandGroupsInternal(ViewModel.CommonModifiers, treeListCommonModifers);
            ExpandGroupsInternal(ViewModel.TopProductSpecificModifiers, treeListTopProductModifiers);
            ExpandGroupsInternal(ViewModel.BottomProductSpecificModifiers, treeListBottomProductModifiers);
        }

        private void ExpandGroupsInternal(IEnumerable<DeliveryOrderModifierEditItemRecord> rows, TreeList treeList)
        {
            if (rows == null)
                throw new ArgumentNullException("rows");

            if (treeList == null)
                throw new ArgumentNullException("treeList");

            // A single group with no simple modifiers is expanded whether or not it is required.
            // Otherwise only required groups are expanded. For example, two groups where one is
            // Required expands just that one, and zero groups expands nothing.
            var groups = rows.Where(i => i.IsGroupModifer).ToList();
            if (groups.Count == 1 && !ViewModel.HasSimpleModifiers)
            {
                // The lookup goes by Id, which is the tree's KeyFieldName.
                treeList.FindNodeByKeyID(groups[0].Id).Expanded = true;
            }
            else
            {
                // Only top-level nodes are visited, so groups nested deeper are not expanded.
                foreach (TreeListNode node in treeList.Nodes)
                {
                    var record = treeList.GetRecord<DeliveryOrderModifierEditItemRecord>(node);
                    if (record.IsGroupModifer && record.Required)
                        node.Expanded = true;
                }
            }
        }

        /// <summary>
        /// The handlers below are attached only to the three trees, so any other sender ends in
        /// InvalidOperationException.
        /// </summary>
        private static TreeList GetTreeListBySender(object sender)
        {
            var senderTreeList = sender as TreeList;
            if (senderTreeList != null)
                return senderTreeList;

            throw new InvalidOperationException("Sender must be TreeList");
        }

        private void treeListModifers_CustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
        {
            // The spin editor is offered only in a count column, and only for rows whose
            // MayHaveAmount is true; other cells keep their default editor.
            if (!e.Column.NotIn(GetCountColumns()))
            {
                var record = GetTreeListBySender(sender).GetRecord<DeliveryOrderModifierEditItemRecord>(e.Node);
                if (record == null)
                    return;

                if (record.MayHaveAmount)
                {
                    e.RepositoryItem = GetSpinEditForTree(GetTreeListBySender(sender));
                }
            }
        }

        /// <summary>
        /// Each spin editor is registered in its own tree's RepositoryItems, so the editor handed
        /// out must belong to the tree that asked for it.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit GetSpinEditForTree(TreeList tree)
        {
            if (tree == null)
                throw new ArgumentNullException("tree");

            if (treeListCommonModifers.Equals(tree))
                return spinEditCount;

            if (treeListTopProductModifiers.Equals(tree))
                return spinEditCountForTop;

            if (treeListBottomProductModifiers.Equals(tree))
                return spinEditCountForBottom;

            throw new InvalidOperationException(string.Format("Unknown tree with name: {0}", tree.Name));
        }


        private void treeListModifers_ShownEditor(object sender, EventArgs e)
        {
            var senderTreeList = GetTreeListBySender(sender);

            if (senderTreeList.FocusedColumn.NotIn(GetCountColumns()))
                return;

            var record = senderTreeList.GetFocusedRecord<DeliveryOrderModifierEditItemRecord>();
            if (record == null || !(senderTreeList.ActiveEditor is SpinEdit))
                return;

            var spinEdit = (SpinEdit)senderTreeList.ActiveEditor;
            if (record.MayHaveAmount)
            {
                // Simple modifiers, and children of a group that restricts its children, use their
                // own Min..Max range. Other children get 0..parent Max. For example, a parent Max
                // of 3 with no child restriction allows 0 to 3. Any remaining record keeps the
                // editor's current range.
                if (record.IsSimpleModifer || (record.IsPartOfGroupModifier && record.ParentGroup.ChildModifiersHaveMinMaxRestrictions))
                {
                    spinEdit.Properties.MaxValue = record.Max;
                    spinEdit.Properties.MinValue = record.Min;
                }
                else if (record.HasParent)
                {
                    spinEdit.Properties.MaxValue = record.ParentGroup.Max;
                    spinEdit.Properties.MinValue = decimal.Zero;
                }

                // An empty amount starts at the larger of 1 and Min: Min 0 gives 1, and Min 2
                // gives 2.
                if (record.Amount == null)
                    spinEdit.EditValue = Math.Max(1, record.Min);
            }
        }

        /// <summary>
        /// Cancels editing of the count cell on group rows, so amounts are entered only on
        /// individual modifiers.
        /// </summary>
        void treeListModifers_ShowingEditor(object sender, CancelEventArgs e)
        {
            var senderTreeList = GetTreeListBySender(sender);

            if (senderTreeList.FocusedColumn.In(GetCountColumns()))
            {
                // only simple and Concrete modifiers
                var record = senderTreeList.GetRecord<DeliveryOrderModifierEditItemRecord>(senderTreeList.FocusedNode);
                if (record != null && record.IsGroupModifer)
                    e.Cancel = true;
            }
        }

        private void treeListModifers_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
        {
            var record = GetTreeListBySender(sender).GetRecord<DeliveryOrderModifierEditItemRecord>(e.Node);
            if (record == null)
                return;

            if (ShouldHideNodeValue(e, record))
            {
                e.Value = string.Empty;
            }
        }

        /// <summary>
        /// Returns true when a cell's text should be blanked. GetNodeDisplayValue then shows an
        /// empty string.
        /// </summary>
        private bool ShouldHideNodeValue(GetNodeDisplayValueEventArgs e, DeliveryOrderModifierEditItemRecord record)
        {
            //for group-parent
            if (record.IsGroupModifer)
            {
                // A group row blanks its price, count and sum while expanded, or when its sum is
                // zero. For example, a collapsed group with sum 150 shows 150, and the same group
                // expanded shows nothing there.
                return (e.Column.In(GetPriceColumns()) || 
                        e.Column.In(GetCountColumns()) ||
                        e.Column.In(GetSumColumns())) && 
                       (e.Node.Expanded || record.Sum == decimal.Zero);
            }

            //for child
            if (record.HasParent)
            {
                //for Min column: always hidden; for Max column: hidden if parent has no restriction on child modifiers
                //for Sum column: hidden if child's sum == 0 and child's amount == 0
                //for Count column: hidden if child's amount == 0
                return ((e.Column.In(GetMinColumns()) ||
                         (e.Column.In(GetMaxColumns()) && !record.ParentGroup.ChildModifiersHaveMinMaxRestrictions)) ||
                        (e.Column.In(GetSumColumns()) && record.Sum == decimal.Zero && record.Amount == 0) ||
                        (e.Column.In(GetCountColumns()) && record.Amount == 0));
            }

            // Rows that are neither groups nor children show every column.
            return false;
        }

        /// <summary>
        /// Group rows draw their product cell in bold. A new Font is built on each draw from the
        /// cell's current font.
        /// </summary>
        private void treeListModifers_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            var record = GetTreeListBySender(sender).GetRecord<DeliveryOrderModifierEditItemRecord>(e.Node);
            if (record != null &&
                record.IsGroupModifer &&
                e.Column.In(GetProductColumns()))
            {
                e.Appearance.Font = new System.Drawing.Font(e.Appearance.Font, System.Drawing.FontStyle.Bold);
            }
        }

        /// <summary>
        /// Each of these methods returns a fresh array holding one column from each of the three
        /// trees. This lets a single In/NotIn check match whichever tree raised the event.
        /// </summary>
        private TreeListColumn[] GetProductColumns()
        {
            return new[] { colProduct, colProductForTop, colProductForBottom };
        }

        private TreeListColumn[] GetPriceColumns()
        {
            return new[] { colPrice, colPriceForTop, colPriceForBottom };
        }

        private TreeListColumn[] GetCountColumns()
        {
            return new[] { colCount, colCountForTop, colCountForBottom };
        }

        private TreeListColumn[] GetMinColumns()
        {
            return new[] { colMin, colMinForTop, colMinForBottom };
        }

        private TreeListColumn[] GetMaxColumns()
        {
            return new[] { colMax, colMaxForTop, colMaxForBottom };
        }

        private TreeListColumn[] GetSumColumns()
        {
            return new[] { colSum, colSumForTop, colSumForBottom };
        }

        /// <summary>
        /// The controller changes the view model's item lists, so groups are expanded again
        /// afterwards.
        /// </summary>
        public void SplitOrConcat()
        {
            controller.SplitOrConcatItem(ViewModel);
            ExpandGroups();
        }

        /// <summary>
        /// Returns the controller's verdict on the current view model.
        /// </summary>
        public bool ValidateModel()
        {
            return controller.Validate(ViewModel);
        }

        /// <summary>
        /// Returns the controller's OnCancel result for the current view model.
        /// </summary>
        public bool Cancel()
        {
            return controller.OnCancel(ViewModel);
        }

        /// <summary>
        /// Expands groups in all three trees, but fits column widths only in the common modifiers
        /// tree.
        /// </summary>
        public void OnShown()
        {
            ExpandGroups();
            treeListCommonModifers.BestFitColumns(true);
        }
    }
}
