// Stand-in for the back-office host's department entity (Brarovo.Framework.Data.DepartmentEntity): a
// restaurant or the call centre; prices and terminals belong to one.
using Brarovo.Data;

namespace Brarovo.Framework.Data
{
    public class DepartmentEntity : NamedEntity
    {
    }
}
