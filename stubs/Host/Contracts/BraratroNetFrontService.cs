// Stand-in for the marketing server's front service contract (braratroNet.Service.Contracts.Front.Data.IBraratroNetService).
using System.ServiceModel;
using braratroCard5.Pos.Contracts.Data;
using braratroNet.Service.Contracts.Front.Data.Guests;
using braratroNet.Service.Contracts.Front.Data.PromoActions;

namespace braratroNet.Service.Contracts.Front.Data
{
    /// <summary>
    /// The marketing server's operations for the front. An organization is named by its id on the
    /// server (the department's BraratroNetId in the back office's settings).
    /// </summary>
    [ServiceContract]
    public interface IBraratroNetService
    {
        [OperationContract]
        DeliverySettings GetDeliverySettings(string organizationId);

        [OperationContract]
        BraratroNetMaxPaymentResult AssertMaximumPaymentSumForUser(BraratroNetMaxPaymentRequest request);

        /// <summary>Registers the guest, or answers the one already registered.</summary>
        [OperationContract]
        CreateUserResult GetOrCreateUser(string organizationId, CreateUserRequest request);

        [OperationContract]
        BraratroNetCardInfo AuthorizeUser(string userId, UserSearchScope searchScope, string organizationId);

        /// <summary>Applies the marketing campaigns to the order and answers the card after it.</summary>
        [OperationContract]
        BraratroNetCardInfo UpdateOrder(BraratroNetOrderInfo orderInfo);

        [OperationContract]
        KeywordActivationResult TryActivateKeyword(string externalId, BraratroNetExternalIdType externalIdType,
            BraratroNetOrderInfo orderInfo, string keyword);

        [OperationContract]
        BraratroNetCardInfo GetDiscount(BraratroNetRequestInfo requestInfo);
    }
}
