/*
 * Shows a read-only grid of the delivery terminals that are not deleted, with the order revision
 * each has received. LoadData refreshes the terminal repository and then the exchange state
 * repository. It then rebuilds a bound BindingList of DeliveryTerminalRecord rows, which the grid
 * shows through columns bound by property name. It must be called after construction, because the
 * list starts empty.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Brarovo.Plugin.Delivery.Properties;

namespace Brarovo.Plugin.Delivery.DeliveryTerminals
{
    /// <summary>
    /// Read-only list of the delivery terminals with the order revision each has received.
    /// </summary>
    internal sealed class DeliveryTerminalGridControl : XtraUserControl
    {
        private readonly DeliveryTerminalRepository terminalRepository;
        private readonly DeliveryExchangeStateRepository exchangeStateRepository;
        /// <summary>
        /// The grid's DataSource; BindingList raises list-change events, so the Clear and Add calls
        /// in LoadData reach the grid without rebinding.
        /// </summary>
        private readonly BindingList<DeliveryTerminalRecord> records = new BindingList<DeliveryTerminalRecord>();

        public DeliveryTerminalGridControl(DeliveryTerminalRepository terminalRepository, DeliveryExchangeStateRepository exchangeStateRepository)
        {
            this.terminalRepository = terminalRepository;
            this.exchangeStateRepository = exchangeStateRepository;

            var view = new GridView();
            // The grid is only for display; cells cannot be edited.
            view.OptionsBehavior.Editable = false;
            view.Columns.AddRange(new[]
            {
                new GridColumn { FieldName = nameof(DeliveryTerminalRecord.Name), Caption = Resources.DeliveryTerminalColumnCaption, Visible = true },
                new GridColumn { FieldName = nameof(DeliveryTerminalRecord.KnownRevision), Caption = Resources.DeliveryTerminalKnownRevisionColumnCaption, Visible = true },
            });
            Controls.Add(new GridControl { Dock = DockStyle.Fill, MainView = view, DataSource = records });
        }

        /// <summary>
        /// Updates both repositories from the server and lists every terminal that is not deleted.
        /// </summary>
        public bool LoadData()
        {
            // Short-circuit order: if the terminal update fails, the states are not updated and
            // the rows already shown stay as they were.
            if (!terminalRepository.Update(false) || !exchangeStateRepository.Update(false))
            {
                return false;
            }

            // Rows are rebuilt from scratch on every successful load, so a terminal deleted since
            // the last load disappears.
            records.Clear();
            // Sorted by name, so terminals named "North" and "East" list as East, then North.
            foreach (var terminal in terminalRepository.Data.Values.Where(t => !t.Deleted).OrderBy(t => t.Name))
            {
                // No exchange state means the terminal has received no orders yet.
                records.Add(new DeliveryTerminalRecord
                {
                    Name = terminal.Name,
                    KnownRevision = exchangeStateRepository.GetDeliveryTerminalExchangeState(terminal)?.KnownRevision
                });
            }
            return true;
        }
    }

    internal sealed class DeliveryTerminalRecord
    {
        public string Name { get; set; }

        /// <summary>
        /// Null when the terminal has no exchange state; the grid then shows an empty cell.
        /// </summary>
        public int? KnownRevision { get; set; }
    }
}
