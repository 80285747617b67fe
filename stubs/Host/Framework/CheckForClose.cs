// Stand-in for the back-office host's tab-closing contract (Brarovo.Framework.Common.ICheckForClose).
namespace Brarovo.Framework.Common
{
    /// <summary>A tab's control that is asked before its tab closes; false keeps the tab open.</summary>
    public interface ICheckForClose
    {
        bool CheckForClose();
    }
}
