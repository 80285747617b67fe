// Stand-in for the back-office host's edit-record base (Brarovo.UI.Common.EditRecords.EditRecord): a
// record raises PropertyChanged, remembers that it was changed and reports its properties' errors
// through GetPropertyError / GetError (Brarovo.UI.Validation collects them).
using System.ComponentModel;
using DevExpress.XtraEditors.DXErrorProvider;

namespace Brarovo.UI.Common.EditRecords
{
    public abstract class EditRecord : INotifyPropertyChanged, IDXDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True once a property was changed since the record was created or CancelChanging was called.</summary>
        public bool IsChanged { get; private set; }

        /// <summary>Marks the record changed and tells the bindings; no name means every property.</summary>
        protected void Changed(string propertyName = null)
        {
            IsChanged = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName ?? string.Empty));
        }

        /// <summary>Takes the current values as the unchanged state.</summary>
        public void CancelChanging()
        {
            IsChanged = false;
        }

        public virtual void GetPropertyError(string propertyName, ErrorInfo info)
        {
        }

        public virtual void GetError(ErrorInfo info)
        {
        }
    }
}
