// Stand-in for DevExpress WinForms: data error reporting (DevExpress.XtraEditors.DXErrorProvider).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>
    /// Shows the errors that bound records report through IDXDataErrorInfo as WinForms
    /// ErrorProvider icons beside the controls of ContainerControl, with one ErrorProvider per
    /// error kind. Every change it hears of ends in RefreshErrors: a change from the data source,
    /// from a BindingSource, from a record it follows, or the container getting its handle or
    /// changing visibility. RefreshErrors walks all nested controls and asks the current record of
    /// each binding for its property's error. The shown map keeps the last kind and text per
    /// control, so a control whose error has not changed is left alone. A record is followed once
    /// it is seen through a binding, and only Dispose lets go of it. BeginInit holds refreshes
    /// until the matching EndInit, and the refreshing flag stops a refresh from starting another.
    /// </summary>
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3, User4, User5, User6, User7, User8, User9 }

    /// <summary>An error (or warning, or information) text and its kind.</summary>
    public class ErrorInfo
    {
        public ErrorInfo()
        {
            ErrorText = string.Empty;
            ErrorType = ErrorType.None;
        }

        public string ErrorText { get; set; }
        public ErrorType ErrorType { get; set; }

        /// <summary>Whether this is an error or a warning (not nothing, and not mere information).</summary>
        public bool HasError()
        {
            return ErrorType != ErrorType.None && ErrorType != ErrorType.Information;
        }
    }

    /// <summary>Implemented by records that report errors of their properties.</summary>
    public interface IDXDataErrorInfo
    {
        void GetPropertyError(string propertyName, ErrorInfo info);
        void GetError(ErrorInfo info);
    }

    /// <summary>
    /// Shows, beside each control of <see cref="ContainerControl"/> bound to <see cref="DataSource"/>, the error that
    /// the bound record reports for the bound property (through <see cref="IDXDataErrorInfo"/>), and updates them
    /// whenever the data source reports a change.
    /// </summary>
    public class DXErrorProvider : Component, ISupportInitialize
    {
        private readonly Dictionary<ErrorType, ErrorProvider> providers = new Dictionary<ErrorType, ErrorProvider>();
        private readonly HashSet<INotifyPropertyChanged> watchedRecords = new HashSet<INotifyPropertyChanged>();
        private readonly Dictionary<Control, KeyValuePair<ErrorType, string>> shown = new Dictionary<Control, KeyValuePair<ErrorType, string>>();
        private ContainerControl containerControl;
        private object dataSource;
        private int initCount;
        private bool refreshing;

        public DXErrorProvider()
        {
        }

        public DXErrorProvider(IContainer container) : this()
        {
            container?.Add(this);
        }

        public ContainerControl ContainerControl
        {
            get { return containerControl; }
            set
            {
                if (containerControl != null)
                {
                    containerControl.HandleCreated -= OnContainerReady;
                    containerControl.VisibleChanged -= OnContainerReady;
                }
                containerControl = value;
                if (containerControl != null)
                {
                    containerControl.HandleCreated += OnContainerReady;
                    containerControl.VisibleChanged += OnContainerReady;
                }
                foreach (var provider in providers.Values)
                    provider.ContainerControl = value;
                RefreshErrors();
            }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                Unhook(dataSource);
                dataSource = value;
                Hook(dataSource);
                RefreshErrors();
            }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
            if (initCount > 0)
                initCount--;
            RefreshErrors();
        }

        private void Hook(object source)
        {
            var list = source as IBindingList;
            if (list != null)
                list.ListChanged += OnListChanged;
            var bindingSource = source as BindingSource;
            if (bindingSource != null)
            {
                bindingSource.CurrentChanged += OnDataChanged;
                bindingSource.CurrentItemChanged += OnDataChanged;
                bindingSource.DataSourceChanged += OnDataChanged;
            }
            var notify = source as INotifyPropertyChanged;
            if (notify != null && list == null)
                notify.PropertyChanged += OnPropertyChanged;
        }

        private void Unhook(object source)
        {
            var list = source as IBindingList;
            if (list != null)
                list.ListChanged -= OnListChanged;
            var bindingSource = source as BindingSource;
            if (bindingSource != null)
            {
                bindingSource.CurrentChanged -= OnDataChanged;
                bindingSource.CurrentItemChanged -= OnDataChanged;
                bindingSource.DataSourceChanged -= OnDataChanged;
            }
            var notify = source as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged -= OnPropertyChanged;
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            RefreshErrors();
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            RefreshErrors();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshErrors();
        }

        private void OnContainerReady(object sender, EventArgs e)
        {
            RefreshErrors();
        }

        private ErrorProvider ProviderFor(ErrorType type)
        {
            if (!providers.TryGetValue(type, out var provider))
            {
                var icon = type == ErrorType.Warning ? SystemIcons.Warning : type == ErrorType.Information ? SystemIcons.Information : SystemIcons.Error;
                provider = new ErrorProvider { ContainerControl = containerControl, BlinkStyle = ErrorBlinkStyle.NeverBlink, Icon = new Icon(icon, 16, 16) };
                providers[type] = provider;
            }
            return provider;
        }

        /// <summary>Asks the bound records for their errors again and shows them.</summary>
        private void RefreshErrors()
        {
            if (initCount > 0 || refreshing || containerControl == null || dataSource == null || containerControl.IsDisposed)
                return;
            refreshing = true;
            try
            {
                Visit(containerControl);
            }
            finally
            {
                refreshing = false;
            }
        }

        private void Visit(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                ShowError(control);
                if (control.HasChildren)
                    Visit(control);
            }
        }

        private void ShowError(Control control)
        {
            ErrorInfo error = null;
            foreach (Binding binding in control.DataBindings)
            {
                if (!IsFromDataSource(binding.DataSource))
                    continue;
                var record = CurrentRecord(binding);
                Watch(record as INotifyPropertyChanged);
                var errorInfo = record as IDXDataErrorInfo;
                if (errorInfo == null)
                    continue;
                var info = new ErrorInfo();
                errorInfo.GetPropertyError(binding.BindingMemberInfo.BindingField, info);
                if (info.ErrorType != ErrorType.None && !string.IsNullOrEmpty(info.ErrorText))
                {
                    error = info;
                    break;
                }
            }
            shown.TryGetValue(control, out var previous);
            var kind = error == null ? ErrorType.None : KindOf(error.ErrorType);
            var text = error?.ErrorText ?? string.Empty;
            if (previous.Key == kind && previous.Value == text)
                return;
            if (previous.Key != ErrorType.None && previous.Key != kind)
                ProviderFor(previous.Key).SetError(control, string.Empty);
            if (kind != ErrorType.None)
            {
                var provider = ProviderFor(kind);
                // The icon sits inside the editor's right end, as the editors show it.
                provider.SetIconPadding(control, -18);
                provider.SetError(control, text);
                shown[control] = new KeyValuePair<ErrorType, string>(kind, text);
            }
            else
                shown.Remove(control);
        }

        /// <summary>Follows a bound record's own change notifications, so its errors are asked again when it changes.</summary>
        private void Watch(INotifyPropertyChanged record)
        {
            if (record != null && watchedRecords.Add(record))
                record.PropertyChanged += OnPropertyChanged;
        }

        private static ErrorType KindOf(ErrorType type)
        {
            return type == ErrorType.Warning || type == ErrorType.Information ? type : ErrorType.Critical;
        }

        private bool IsFromDataSource(object bindingDataSource)
        {
            for (var source = bindingDataSource; source != null; source = (source as BindingSource)?.DataSource)
                if (ReferenceEquals(source, dataSource))
                    return true;
            return false;
        }

        private object CurrentRecord(Binding binding)
        {
            try
            {
                var manager = binding.BindingManagerBase;
                if (manager != null && manager.Count > 0 && manager.Position >= 0)
                    return manager.Current;
            }
            catch (IndexOutOfRangeException)
            {
            }
            var bindingSource = binding.DataSource as BindingSource;
            if (bindingSource == null)
                return binding.DataSource;
            return bindingSource.Count > 0 && bindingSource.Position >= 0 ? bindingSource.Current : null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unhook(dataSource);
                foreach (var record in watchedRecords)
                    record.PropertyChanged -= OnPropertyChanged;
                watchedRecords.Clear();
                foreach (var provider in providers.Values)
                    provider.Dispose();
                providers.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
