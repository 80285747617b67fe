using Brarovo.Data;
using Brarovo.UI.Common;

namespace Brarovo.Plugin.Delivery
{
    /// <summary>
    /// The users offered as the counteragent of a credit payment, by name.
    /// </summary>
    internal class CreditCounteragentCompletionModel : EntityCompletionDataModel<User>
    {
        public CreditCounteragentCompletionModel(CreditPaymentItemPropertiesModel model)
            : base(user => user.NameLocal, true)
        {
        }
    }
}
