using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using braratroCard5.Pos.Contracts.Data;
using braratroNet.Service.Contracts.Front;
using braratroNet.Service.Contracts.Front.Data;
using braratroNet.Service.Contracts.Front.Data.Guests;
using braratroNet.Service.Contracts.Front.Data.PromoActions;
using log4net;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.Framework.Data;
using Brarovo.Framework.Src.WcfCommon;
using Brarovo.Plugin.Delivery.IikoNet;
using Brarovo.Plugin.Delivery.Properties;
using BraratroNetExternalIdType = Brarovo.Data.BraratroNetExternalIdType;
using DeliverySettings = braratroNet.Service.Contracts.Front.Data.DeliverySettings;

namespace Brarovo.Plugin.Delivery.BraratroNet
{
	/// <summary>
	/// Process-wide singleton that routes every loyalty call through the settings of the payment
	/// type it concerns.
	/// </summary>
	public sealed class BraratroNetOperationsService
	{
		public static BraratroNetOperationsService Instance => instance;

		public bool AuthorizationByClientEnabled(NonCashPaymentType paymentType)
		{
			// The first call per payment type makes a remote request; later calls read the cached
			// value.
			return GetDeliverySettings(paymentType).AuthorizationByClientEnabled;
		}

		public BraratroNetSettings GetBraratroNetSettings(NonCashPaymentType paymentType)
		{
			if (paymentType == null)
			{
				throw new ArgumentNullException(nameof(paymentType));
			}

			// Single throws when no settings, or more than one, are related to this payment type,
			// so each payment type must map to exactly one non-deleted settings record.
			return GetAllBraratroNetSettings().Single(s => paymentType.Equals(s.RelatedType));
		}

		public IEnumerable<BraratroNetSettings> GetAllBraratroNetSettings()
		{
			return EntityManager.INSTANCE.GetAllNotDeleted<BraratroNetSettings>();
		}

		/// <summary>
		/// Asks the service how much of the order this guest may pay; the order sum passed is only
		/// the part the loyalty service may cover.
		/// </summary>
		public BraratroNetMaxPaymentResult AssertMaximumPaymentSumForUser(decimal orderFullSumAvailibleToBraratroNet, decimal sumToPay, string externalId, BraratroNetExternalIdType externalIdType, NonCashPaymentType braratroNetPaymentType)
		{
			var braratroNetSettings = GetBraratroNetSettings(braratroNetPaymentType);
			var request = new BraratroNetMaxPaymentRequest
			{
				OrderFullSum = orderFullSumAvailibleToBraratroNet,
				SumToPay = sumToPay,
				UserId = externalId,
				UserIdType = ToMaxPaymentRequestUserIdType(externalIdType),
				BraratroNetOrganizationId = braratroNetSettings.ForCurrentDepartment.BraratroNetId
			};

			return HandleBraratroNetRequest(service => service.AssertMaximumPaymentSumForUser(request), braratroNetSettings);
		}

		/// <summary>
		/// Any value outside the four known types throws rather than being sent to the service.
		/// </summary>
		private static braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType ToBraratroNetExternalIdType(BraratroNetExternalIdType externalIdType)
		{
			switch (externalIdType)
			{
				case BraratroNetExternalIdType.None:
					return braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType.None;
				case BraratroNetExternalIdType.CardTrack:
					return braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType.CardTrack;
				case BraratroNetExternalIdType.PhoneNumber:
					return braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType.PhoneNumber;
				case BraratroNetExternalIdType.MagnetCardNumber:
					return braratroNet.Service.Contracts.Front.Data.BraratroNetExternalIdType.MagnetCardNumber;
				default:
					throw new InvalidEnumArgumentException(nameof(externalIdType), (int)externalIdType, typeof(BraratroNetExternalIdType));
			}
		}

		/// <summary>
		/// None maps to a customer id search, so an id with no type is treated as the service's own
		/// customer id.
		/// </summary>
		private static UserSearchScope ToUserSearchScope(BraratroNetExternalIdType externalIdType)
		{
			switch (externalIdType)
			{
				case BraratroNetExternalIdType.None:
					return UserSearchScope.CustomerId;
				case BraratroNetExternalIdType.CardTrack:
					return UserSearchScope.CardTrackData;
				case BraratroNetExternalIdType.PhoneNumber:
					return UserSearchScope.PhoneNumber;
				case BraratroNetExternalIdType.MagnetCardNumber:
					return UserSearchScope.MagnetCardNumber;
				default:
					throw new InvalidEnumArgumentException(nameof(externalIdType), (int)externalIdType, typeof(BraratroNetExternalIdType));
			}
		}

		/// <summary>
		/// Phone numbers map to a digits-only type here, unlike the other two mappings, so the
		/// maximum-payment request expects the id in that form.
		/// </summary>
		private static MaxPaymentRequestUserIdType ToMaxPaymentRequestUserIdType(BraratroNetExternalIdType externalIdType)
		{
			switch (externalIdType)
			{
				case BraratroNetExternalIdType.None:
					return MaxPaymentRequestUserIdType.CustomerId;
				case BraratroNetExternalIdType.CardTrack:
					return MaxPaymentRequestUserIdType.CardTrack;
				case BraratroNetExternalIdType.PhoneNumber:
					return MaxPaymentRequestUserIdType.PhoneNumberDigits;
				case BraratroNetExternalIdType.MagnetCardNumber:
					return MaxPaymentRequestUserIdType.MagnetCardNumber;
				default:
					throw new InvalidEnumArgumentException(nameof(externalIdType), (int)externalIdType, typeof(BraratroNetExternalIdType));
			}
		}

		/// <returns>Returns the created or existing customer.</returns>
		public CreateUserResult RegisterCustomer(CreateUserRequest request, BraratroNetSettings settings)
		{
			// GetOrCreateUser returns the existing guest instead of failing when the guest is
			// already registered.
			return HandleBraratroNetRequest(
				service => service.GetOrCreateUser(settings.ForCurrentDepartment.BraratroNetId, request), settings);
		}

		/// <summary> 
		/// Gets card information for user identified with <paramref name = "externalId"/> and <paramref name = "externalIdType"/>, using payment type settings.
		/// </summary>
		/// <param name="paymentType">Payment type from front.</param>
		/// <param name="externalId">External Id.</param>
		/// <param name="externalIdType">Type of the External Id.</param>
		/// <returns>BraratroNetCardInfo as a result of remote call.</returns>
		public BraratroNetCardInfo AuthorizeCustomer(NonCashPaymentType paymentType, string externalId, BraratroNetExternalIdType externalIdType)
		{
			var settings = GetBraratroNetSettings(paymentType);
			return HandleBraratroNetRequest(
				service => service.AuthorizeUser(externalId, ToUserSearchScope(externalIdType), settings.ForCurrentDepartment.BraratroNetId), settings);
		}

		/// <summary>
		/// Marketing campaigns apply to order. 
		/// </summary>
		/// <param name="paymentType">Payment type from front.</param>
		/// <param name="orderInfo">Information (bill) from front about order which is active by this moment.</param>
		/// <returns><see cref="BraratroNetCardInfo"/>With updated order ormation.</returns>
		public BraratroNetCardInfo UpdateOrder(NonCashPaymentType paymentType, BraratroNetOrderInfo orderInfo)
		{
			BraratroNetSettings settings = GetBraratroNetSettings(paymentType);
			// The order info passed in is modified in place so the service sees the organization
			// of the current department.
			orderInfo.OrganizationExternalId = settings.ForCurrentDepartment.BraratroNetId;
			return HandleBraratroNetRequest(service => service.UpdateOrder(orderInfo), settings);
		}

		/// <summary>
		/// Tries to find and activate campaign by matching keywords for the order from front.
		/// </summary>
		/// <param name="paymentType">Payment type from front. Uses settings here.</param>
		/// <param name="externalId"> External Id of the card.</param>
		/// <param name="externalIdType">Type of the externalId</param>
		/// <param name="orderInfo">Information (bill) from front about order which is still active by this moment.</param>
		/// <param name="paymentCode">String to look for marketing campainds identificators.</param>
		/// <returns><see cref="KeywordActivationResult"/> with the result.</returns>
		public KeywordActivationResult TryActivateKeyword(NonCashPaymentType paymentType, string externalId, BraratroNetExternalIdType externalIdType, BraratroNetOrderInfo orderInfo, string paymentCode)
		{
			BraratroNetSettings settings = GetBraratroNetSettings(paymentType);
			orderInfo.OrganizationExternalId = settings.ForCurrentDepartment.BraratroNetId;
			return HandleBraratroNetRequest(
				service => service.TryActivateKeyword(externalId, ToBraratroNetExternalIdType(externalIdType), orderInfo,
					paymentCode), settings);
		}

		/// <summary>
		/// Updates the order with the campaigns which do discounts and returns the information about order after update.
		/// </summary>
		/// <param name="paymentType">Payment type from front.</param>
		/// <param name="externalId">External Id of the card.</param>
		/// <param name="externalIdType">Type of the External Id.</param>
		/// <param name="requestInfo">Information (bill) from front about order which is still active by this moment.</param>
		/// <returns>Requested information.</returns>
		public BraratroNetCardInfo GetDiscount(NonCashPaymentType paymentType, string externalId, BraratroNetExternalIdType externalIdType, BraratroNetRequestInfo requestInfo)
		{
			BraratroNetSettings settings = GetBraratroNetSettings(paymentType);
			// The card identity and organization are written into the caller's request object
			// before the call, overwriting any values it held.
			requestInfo.OrganizationExternalId = settings.ForCurrentDepartment.BraratroNetId;
			requestInfo.CardExternalId = externalId;
			requestInfo.CardExternalIdType = ToBraratroNetExternalIdType(externalIdType);
			return HandleBraratroNetRequest(service => service.GetDiscount(requestInfo), settings);
		}

		private DeliverySettings GetDeliverySettings(NonCashPaymentType paymentType)
		{
			DeliverySettings deliverySettings;
			// The cache is a plain Dictionary with no locking and no expiry, so settings fetched
			// once stay for the life of the process; concurrent first calls for the same payment
			// type can make Add throw on a duplicate key.
			if (!deliverySettingsByPaymentTypeCache.TryGetValue(paymentType, out deliverySettings))
			{
				deliverySettings = GetDeliverySettingsFromBraratroNet(paymentType);
				deliverySettingsByPaymentTypeCache.Add(paymentType, deliverySettings);
			}
			return deliverySettings;
		}

		private DeliverySettings GetDeliverySettingsFromBraratroNet(NonCashPaymentType paymentType)
		{
			BraratroNetSettings settings = GetBraratroNetSettings(paymentType);
			return HandleBraratroNetRequest(service => service.GetDeliverySettings(settings.ForCurrentDepartment.BraratroNetId), settings);
		}

		private static TResult HandleBraratroNetRequest<TResult>(Func<IBraratroNetService, TResult> serviceCall, BraratroNetSettings settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			try
			{
				// An empty address is thrown inside the try so it goes through the same logging
				// and wrapping as a remote failure.
				if (settings.BraratroNetServiceAddress.IsNullOrEmpty())
				{
					throw new IikoNetConfigurationException("Plazius service address is not defined.");
				}

				// Authenticates with the fixed user name plus the department's own id and password
				// from the settings.
				return ServiceCaller.Call(serviceCall, 
					settings.BraratroNetServiceAddress, 
					braratroNetUserName, 
					settings.ForCurrentDepartment.BraratroNetId, 
					settings.ForCurrentDepartment.Password);
			}
			catch (Exception ex)
			{
				// Every failure is logged first; only when the wrapped description carries a
				// message for the user is the exception replaced by an IikoNetException,
				// otherwise the original is rethrown with its stack intact.
				ErrorDescription errorDescription = ex.WrapIikoNetException();
				//ErrorForLog written to log in any case
				Log.Error(string.Format(Resources.BraratroNetServiceFailedErrorTemplate, errorDescription.ErrorForLog), ex);

				//If ErrorForUser exists, exception is wrapped into IikoNetException and rethrown
				if (errorDescription.ErrorForUser.IsNullOrEmpty())
				{
					throw;
				}
				Log.DebugFormat("Callback failed with message \"{0}\"", errorDescription.ErrorForUser);
				throw new IikoNetException(errorDescription.ErrorForUser);
			}
		}

		private BraratroNetOperationsService()
		{ }

		private readonly IDictionary<NonCashPaymentType, DeliverySettings> deliverySettingsByPaymentTypeCache = new Dictionary<NonCashPaymentType, DeliverySettings>();
		private static readonly ILog Log = LogManager.GetLogger(typeof(BraratroNetOperationsService));
		private static readonly BraratroNetOperationsService instance = new BraratroNetOperationsService();
		private const string braratroNetUserName = "braratro.net";
	}
}
