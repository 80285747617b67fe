// Stand-in for the back-office host's validation helpers (Brarovo.UI.Validation): a record's errors are
// collected by asking it (IDXDataErrorInfo) about each public property and about itself; the most
// severe one is the record's error.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.XtraEditors.DXErrorProvider;
using Brarovo.UI.Common.Helpers;

namespace Brarovo.UI.Validation
{
    public static class ValidationExtensions
    {
        /// <summary>The record's most severe error (ErrorType None when it has none).</summary>
        public static ErrorInfo ValidateData(this IDXDataErrorInfo record)
        {
            var result = new ErrorInfo();
            var names = record.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => p.Name)
                .Distinct();
            foreach (var name in names)
            {
                var info = new ErrorInfo();
                record.GetPropertyError(name, info);
                Keep(result, info);
            }

            var recordInfo = new ErrorInfo();
            record.GetError(recordInfo);
            Keep(result, recordInfo);
            return result;
        }

        /// <summary>The most severe error of the records (ErrorType None when none has one).</summary>
        public static ErrorInfo ValidateRecords<T>(this IEnumerable<T> records) where T : IDXDataErrorInfo
        {
            var result = new ErrorInfo();
            foreach (var record in records)
                Keep(result, record.ValidateData());
            return result;
        }

        /// <summary>Validates the record and shows its error; false when it has one.</summary>
        public static bool ValidateDataWithProcessing(this IDXDataErrorInfo record)
        {
            var info = record.ValidateData();
            if (!info.HasError())
                return true;
            GuiUtil.ShowErrorMessage(null, info.ErrorText);
            return false;
        }

        private static void Keep(ErrorInfo result, ErrorInfo info)
        {
            if (Severity(info.ErrorType) > Severity(result.ErrorType))
            {
                result.ErrorType = info.ErrorType;
                result.ErrorText = info.ErrorText;
            }
        }

        private static int Severity(ErrorType type)
        {
            switch (type)
            {
                case ErrorType.None: return 0;
                case ErrorType.Information: return 1;
                case ErrorType.Warning: return 2;
                case ErrorType.Critical: return 4;
                default: return 3;
            }
        }
    }
}
