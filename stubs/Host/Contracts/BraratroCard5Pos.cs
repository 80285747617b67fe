// Stand-in for the marketing server's guest search contracts (braratroCard5.Pos.Contracts.Data).
using System.Runtime.Serialization;

namespace braratroCard5.Pos.Contracts.Data
{
    /// <summary>How the marketing server looks a guest up by the identifier given.</summary>
    [DataContract]
    public enum UserSearchScope
    {
        [EnumMember] CustomerId = 0,
        [EnumMember] CardTrackData = 1,
        [EnumMember] PhoneNumber = 2,
        [EnumMember] MagnetCardNumber = 3,
    }
}
