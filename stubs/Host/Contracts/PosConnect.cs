// Stand-in for the POS connection protocol's data contracts (braratro.PosConnect.Protocol.Data): a customer's link to the marketing server.
using System.Runtime.Serialization;

namespace braratro.PosConnect.Protocol.Data
{
    /// <summary>A customer's account on the marketing server, kept with the back office's customer.</summary>
    [DataContract]
    public class CustomerBraratroNetInfo
    {
        /// <summary>The customer's id on the marketing server; null while the customer is not registered there.</summary>
        [DataMember]
        public string BraratroNetId { get; set; }
    }
}
