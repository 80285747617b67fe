// Stand-in for the marketing server's fault and campaign contracts (iikoNet.Service.Contracts.Front.Exceptions, .Front.Data.DiscountMarketingCampaign).
using System.Runtime.Serialization;

namespace iikoNet.Service.Contracts.Front.Exceptions
{
    public enum IikoNetFaultReason
    {
        Unknown,
        UserNotFoundByPhone,
        CardNotFound,
        IikoNetNotActivated,
        InsufficientFunds,
    }

    [DataContract]
    public class IikoNetServiceFault
    {
        [DataMember]
        public IikoNetFaultReason FaultReason { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}

namespace iikoNet.Service.Contracts.Front.Data.DiscountMarketingCampaign
{
    /// <summary>A marketing campaign's discount on an order.</summary>
    [DataContract]
    public class DiscountMarketingCampaign
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public decimal TotalDiscount { get; set; }

        [DataMember]
        public string BillComment { get; set; }
    }
}
