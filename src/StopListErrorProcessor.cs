/*
 * Turns a product's stop-list hit into an error on a DevExpress ErrorInfo. Severity comes from the
 * cafe's strict stop-list setting and the current user's menu-edit permission. Messages pile up
 * line by line instead of replacing earlier ones.
 */
namespace Brarovo.Plugin.Delivery
{
	using System;
	using Data;
	using Framework.Common;
	using Properties;

	public static class StopListErrorProcessor
	{
		public static void ProcessStopListError(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info, string productName, Decimal? stopListBalance)
		{
			// Critical only when the stop list is strict and the user cannot edit the menu; every
			// other combination gives a Warning.
			if (CafeSetup.INSTANCE.StopListIsStrict && !Permission.CAN_EDIT_MENU.IsAllowedForCurrentUser)
			{
				String error = String.Format(Resources.ItemInStopListUserHasNotEnoughtPermissions, productName, stopListBalance, Environment.NewLine);
				SetOrAppendErrorText(info, error);
				info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
			}
			else
			{
				String error = String.Format(Resources.ItemInStopList, productName, stopListBalance);
				SetOrAppendErrorText(info, error);
				info.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Warning;
			}
		}

		private static void SetOrAppendErrorText(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info, string error)
		{
			// Earlier text is kept and the new message goes on a new line after it.
			if (!info.ErrorText.IsNullOrEmpty())
			{
				info.ErrorText = String.Format("{0}{1}{2}", info.ErrorText, Environment.NewLine, error);
			}
			else
			{
				info.ErrorText = error;
			}
		}
	}
}
