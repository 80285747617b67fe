/*
 * Builds the wizard page control for a check-in wizard step from the shared model and that step's
 * controller. The controller's Step value picks the control: authorization gets a page built from
 * the model alone, and payment gets one that also takes the payment controller. Both arguments
 * must be non-null. Any other step value throws.
 */
using System;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Models;
using Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views;
using CheckinWizardPageController = Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers.CheckinWizardController.StepBase;
using CheckinWizardStepPayment = Brarovo.Plugin.Delivery.BraratroCard5.MVC.Controllers.CheckinWizardController.StepPayment;
using CheckinWizardPage = Brarovo.Plugin.Delivery.BraratroCard5.MVC.Views.CheckinWizardControl.WizardPage;

namespace Brarovo.Plugin.Delivery.BraratroCard5.MVC {
	internal static class WizardPageFactory {
		public static CheckinWizardPage CreateStepPage(CheckinWizardModel model, CheckinWizardPageController stepController) {
			if (model == null) {
				throw new ArgumentNullException("model");
			}
			if (stepController == null) {
				throw new ArgumentNullException("stepController");
			}

			switch (stepController.Step) {
				case CheckinWizardStep.Authorization:
					return new CheckinWizardAuthorizationControl(model);
				case CheckinWizardStep.Payment:
					// A controller reporting the Payment step must actually be a StepPayment, or
					// this cast throws InvalidCastException.
					var paymentController = (CheckinWizardStepPayment) stepController;
					return new CheckinWizardPaymentControl(model, paymentController);
				default:
					throw new ArgumentOutOfRangeException(string.Format("Unexpected step: {0}", stepController.Step));
			}
		}
	}
}
