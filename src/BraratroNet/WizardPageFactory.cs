/*
 * Maps the wizard step reported by a step controller to the page control that shows it, and every
 * page shares the same model. Only the payment page also receives its step controller. A step
 * outside the four known ones throws ArgumentOutOfRangeException.
 */
using System;
using Brarovo.Framework.Common;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
	internal static class WizardPageFactory
	{
		public static BraratroNetWizardControl.WizardPage CreateStepPage(BraratroNetWizardModel model, BraratroNetWizardController.StepBase stepController)
		{
			if (model == null) { throw new ArgumentNullException("model"); }
			if (stepController == null) { throw new ArgumentNullException("stepController"); }

			switch (stepController.Step)
			{
				case BraratroNetWizardStep.Authorization:
					return new BraratroNetWizardAuthorizationControl(model);
				case BraratroNetWizardStep.MarketingCampaignFreeProducts:
					return new MarketingCampaignFreeProductsControl(model);
				case BraratroNetWizardStep.MarketingCampaignDiscounts:
					return new MarketingCampaignDiscountsControl(model);
				case BraratroNetWizardStep.Payment:
					// The cast expects any controller reporting the Payment step to be a
					// StepPayment. Any other controller type throws InvalidCastException.
					BraratroNetWizardController.StepPayment stepPayment = (BraratroNetWizardController.StepPayment) stepController;
					return new BraratroNetWizardPaymentControl(model, stepPayment);
				default:
					throw new ArgumentOutOfRangeException(string.Format("Unexpected step: {0}", stepController.Step));
			}
		}
	}
}
