// Stand-in for the loyalty-card POS server's service contracts (Quarimex.Pos.Contracts): the operations the plug-in's service facade calls.
using System.ServiceModel;
using Quarimex.Pos.Contracts.Data;
using Quarimex.Pos.Contracts.Data.Guests;

namespace Quarimex.Pos.Contracts
{
    /// <summary>The loyalty calculation service (client endpoint "QuarimexServiceEndpoint").</summary>
    [ServiceContract]
    public interface IQuarimexService
    {
        /// <summary>Authorizes a guest for an order; UserData of the answer is the guest found.</summary>
        [OperationContract]
        CheckinResult Authorize(AuthorizeRequest request);

        /// <summary>Sends the order and answers with the loyalty programs' results for it.</summary>
        [OperationContract]
        CheckinResult UpdateOrder(UpdateOrderRequest request);

        /// <summary>Answers the campaigns the authorized guest may pay the order through.</summary>
        [OperationContract]
        CheckinResult GetPayments(GetPaymentsRequest request);

        [OperationContract]
        decimal GetComboProductPrice(GetComboProductPriceRequest request);

        [OperationContract]
        CalculateComboPriceResult GetComboPrice(GetComboPriceRequest request);

        [OperationContract]
        void RegisterGuest(RegisterGuestRequest request);

        [OperationContract]
        ReferrerInfo GetReferrerInfo(AuthData guestAuthData);

        /// <summary>Sets (or removes) the guest's referrer and answers the referrer now set.</summary>
        [OperationContract]
        ReferrerInfo SetReferrer(SetReferrerRequest request);
    }

    /// <summary>The POS server's configuration service (client endpoint "QuarimexPosConfigurationServiceEndpoint").</summary>
    [ServiceContract]
    public interface IQuarimexPosConfigurationService
    {
        /// <summary>Checks that the server answers.</summary>
        [OperationContract]
        void Ping();
    }
}
