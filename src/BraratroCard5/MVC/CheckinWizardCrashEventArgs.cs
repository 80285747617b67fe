/*
 * Carries the error text of a failed check-in wizard; the constructor rejects null but accepts an
 * empty string.
 */
using System;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC {
	public sealed class CheckinWizardCrashEventArgs: EventArgs {
		public string Error { get; private set; }

		public CheckinWizardCrashEventArgs(string error) {
			if (error == null) throw new ArgumentNullException("error");

			Error = error;
		}
	}
}
