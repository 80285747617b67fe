using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

using log4net;

using Microsoft.Win32;

using Brarovo.Data;
using Brarovo.Plugin.Delivery.Properties;
using Brarovo.UI;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery
{
    partial class DeliveryOrderEditControl : IAddRemoveEventHandlers, ICheckForClose
    {
        #region Design

        /// <summary>
        /// Each EndInit ends an ISupportInitialize batch, so a component applies its settings
        /// together here. ResumeLayout(false) resumes each container without laying it out, so the
        /// single PerformLayout at the end arranges the whole screen once, after every child is
        /// finished.
        /// </summary>
        private void InitializeComponentPart6()
        {
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAddressDetails.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupDelivery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStreetAddressName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRegion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAddressAdditionalInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDoorphone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem26)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem17)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem30)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemAddressDetails)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFlat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemHouse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemBuilding)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEntrance)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFloor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLine1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupPaymentDiscount)).EndInit();
            this.groupPaymentDiscount.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlPaymentsDiscounts)).EndInit();
            this.layoutControlPaymentsDiscounts.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridPaymentItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.paymentItemRecordsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewPaymentItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionItemPaymentType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditPaymentItemSum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPaymentDiscount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemNoChange)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutDeliveryPaymentItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRemovePayment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem47)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem49)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlItems)).EndInit();
            this.groupControlItems.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlOrderItems)).EndInit();
            this.layoutControlOrderItems.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductCompletion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemSpinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoExEditComment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRecordsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditSplitBetweenPersons.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditPersonsCount.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPersonsCountSplitBetweenPersons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPersonsCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemSplitBetweenPersons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem28)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemModifiers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPlus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemMinus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRemove)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem23)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem29)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem35)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem44)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem36)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcCustomerOpinion)).EndInit();
            this.lcCustomerOpinion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gcCustomerOpinion)).EndInit();
            this.gcCustomerOpinion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            this.xtraScrollableCustomerOpinion.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.memoEditCustomerOpinion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem25)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem27)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciTlpMarks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDateLatestSurvey)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciDateLatestSurveyLegend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgCustomerOpinion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem20)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcHistoryPreferred)).EndInit();
            this.lcHistoryPreferred.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControlPreferred)).EndInit();
            this.groupControlPreferred.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlPreferred)).EndInit();
            this.panelControlPreferred.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlPreferred)).EndInit();
            this.layoutControlPreferred.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListPreferredDishes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourcePreferredDishes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupPreferred)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCopyPreferred)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupControlOrdersHistory)).EndInit();
            this.groupControlOrdersHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlOrdersHistory)).EndInit();
            this.panelControlOrdersHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHistory)).EndInit();
            this.layoutControlHistory.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeListOrdersHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ordersBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceHistoryOrdes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem32)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lcgHistoryPreferred)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem19)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem37)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelFooter)).EndInit();
            this.panelFooter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.footerLayoutControl)).EndInit();
            this.footerLayoutControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem38)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem39)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem40)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem41)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem42)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem45)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHistoryOrderItemsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelHeader)).EndInit();
            this.panelHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelConflict)).EndInit();
            this.panelConflict.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutConflictControl)).EndInit();
            this.layoutConflictControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureConflict.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupConflict)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutItemConflictInstructions)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem18)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlHeader)).EndInit();
            this.layoutControlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionCourier.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionDeliveryOperator.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionConception.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditDeliveryHistory.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditDeliveryTerminal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.availableDeliveryTerminalsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.brarovoCompletionOrderType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditEsc.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutGroupHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemHistoryMemoEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemOrderType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleLabelItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemDeliveryOperator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem22)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem24)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem31)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCourier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemEsc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customerEmailsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem48)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem21)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deliveryTerminalsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombos)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Design
    }
}
