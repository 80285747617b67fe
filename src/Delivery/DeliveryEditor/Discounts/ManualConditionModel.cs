/*
 * Represents a manual condition as a selectable row next to discounts, showing a fixed label
 * instead of a sum. Selecting or clearing it through the command updates Selected and notifies the
 * handler passed at construction.
 */
using System;
using Quarimex.Pos.Contracts.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common.Controls.MVVM;
using Brarovo.UI.Common.EditRecords;
using Brarovo.Plugin.Delivery.Properties;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Brarovo.Plugin.Delivery.Delivery.DeliveryEditor.Discounts {

    internal class ManualConditionModel : IAvailableDiscountItemModel {
        public event Action<ManualConditionModel> DiscountSelectionChanged = _ => { }; 
        
        public ManualConditionModel(ManualCondition sourceCondition, Action<ManualConditionModel> manualConditionChanged
            , bool isActivated)
        {
            ConditionId = sourceCondition.Id;
            // The name is passed through TrimWithEllipsis with a limit of 80.
            Name = sourceCondition.Name.TrimWithEllipsis(80);
            Selected = isActivated;

            SelectDiscountCommand = new Command<bool>(DiscountItemSelected);
            DiscountSelectionChanged += manualConditionChanged;
        }

        public Guid ConditionId { get; private set; }

        /// <summary>
        /// This is a plain property: setting it directly raises no event, unlike the command path.
        /// </summary>
        public bool Selected { get; set; }

        public string Name { get; private set; }

        public string DiscountSumString {
            get { return Resources.ManualCondition; }
        }

        public Command SelectDiscountCommand { get; private set; }

        private void DiscountItemSelected(bool newValueSelected) {
            // A repeated request for the same state raises nothing.
            if (Selected == newValueSelected)
                return;

            Selected = newValueSelected;
            DiscountSelectionChanged(this);
        }
    }
}
