/*
 * Combinable bit flags: Reserved is 0, and for example Phone | CardNumber gives 3.
 */
using System;

namespace Brarovo.Plugin.Delivery.BraratroCard5.Data {
    [Serializable, Flags]
    public enum SearchScope {
        Reserved,
        Phone = 1,
        CardNumber = 2,
        CardTrack = 4,
        PaymentToken = 16
    }
}
