// Stand-in for the back-office host's delivery-restriction contracts
// (Brarovo.Common.Services.DeliveryServices.Restrictions).
namespace Brarovo.Common.Services.DeliveryServices.Restrictions
{
    public interface IDeliveryRestrictionItem
    {
        string Zone { get; }

        int Priority { get; }
    }
}
