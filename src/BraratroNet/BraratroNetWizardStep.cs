/*
 * Lists the wizard's steps in declaration order, Authorization through Payment, each tagged with a
 * Description key; InitialPage is an alias sharing Authorization's value, not a fifth step.
 */
using System.ComponentModel;
using Brarovo.Framework.Attributes.JetBrains;
using LocalizedDescriptionAttribute = Brarovo.Framework.Attributes.LocalizedDescriptionAttribute;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
	[LocalizedDescription(typeof(Properties.Resources))]
	public enum BraratroNetWizardStep
	{
		/// <summary>
		/// Authorization holds value 0, so an uninitialized step variable equals Authorization and
		/// InitialPage.
		/// </summary>
		[PublicAPI]
		[Description("BraratroNetWizardAuthorizationStep")]
		Authorization,

		[PublicAPI]
		[Description("BraratroNetWizardMarketingCampaignFreeProductsStep")]
		MarketingCampaignFreeProducts,

		[PublicAPI]
		[Description("BraratroNetWizardMarketingCampaignDiscountsStep")]
		MarketingCampaignDiscounts,

		[PublicAPI]
		[Description("BraratroNetWizardPaymentStep")]
		Payment,

		/// <summary>
		/// The wizard's first page: finishing on it means no campaign step was active.
		/// </summary>
		InitialPage = Authorization
	}
}
