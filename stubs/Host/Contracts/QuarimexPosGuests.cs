// Stand-in for the loyalty-card POS server's guest contracts (Quarimex.Pos.Contracts.Data.Guests): registration, guest data and referrers.
using System;
using System.Runtime.Serialization;

namespace Quarimex.Pos.Contracts.Data.Guests
{
    /// <summary>A guest's referrer as the server knows it.</summary>
    [DataContract]
    public class ReferrerInfo
    {
        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FullName { get; set; }
    }

    /// <summary>Registers a guest by phone (an existing guest with that phone is kept).</summary>
    [DataContract]
    public class RegisterGuestRequest
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Surname { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }

        [DataMember]
        public Guid? ReferrerId { get; set; }
    }

    /// <summary>Sets the guest's referrer, found by any of the given credentials; null credentials remove it.</summary>
    [DataContract]
    public class SetReferrerRequest
    {
        public SetReferrerRequest(AuthData guestAuthData, AuthData[] referrerAuthData)
        {
            GuestAuthData = guestAuthData;
            ReferrerAuthData = referrerAuthData;
        }

        [DataMember]
        public AuthData GuestAuthData { get; private set; }

        [DataMember]
        public AuthData[] ReferrerAuthData { get; private set; }
    }

    /// <summary>The guest an authorization found.</summary>
    [DataContract]
    public class GuestInfo
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Surname { get; set; }

        [DataMember]
        public string PhoneNumber { get; set; }
    }
}
