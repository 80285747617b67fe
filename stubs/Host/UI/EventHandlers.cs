// Stand-in for the back-office host's event-subscription marker (Brarovo.UI.IAddRemoveEventHandlers).
namespace Brarovo.UI
{
    /// <summary>A tab's control that subscribes to outside events while it is shown (a marker for the host).</summary>
    public interface IAddRemoveEventHandlers
    {
    }
}
