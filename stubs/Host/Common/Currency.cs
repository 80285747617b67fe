// Stand-in for the back-office host's currency settings (Brarovo.Common.Currency): how a service fee rounds.
namespace Brarovo.Common.Currency
{
    public enum ServiceFeeStrategy
    {
        /// <summary>The order's total is rounded down to whole units.</summary>
        ROUNDING_DOWN,

        /// <summary>Each price per unit is rounded.</summary>
        ROUNDING_PRICE_PER_UNIT,
    }
}
