/*
 * Completion source for delivery cancel causes, matched by local name, with a hard filter that
 * hides every cause marked Reserved.
 */
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.Common;

namespace Brarovo.Plugin.Delivery
{
    internal class DeliveryCancelCauseCompletionModel : EntityCompletionDataModel<DeliveryCancelCause>
    {
        public DeliveryCancelCauseCompletionModel()
            : base(cause => cause.NameLocal, true)
        {
            AddHardFilter(string.Empty, cause => !cause.Reserved);
        }
    }
}
