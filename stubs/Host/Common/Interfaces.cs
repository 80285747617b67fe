// Stand-in for the back-office host's common interfaces (Brarovo.Common.Interfaces).
using System;
using System.Collections.Generic;

namespace Brarovo.Common.Interfaces
{
    /// <summary>A delivery order as the host's services (such as automatic additions) see it.</summary>
    public interface IDelivery
    {
        /// <summary>How many persons the order is for.</summary>
        int GetPersonsCount();

        /// <summary>Whether the order's items are split between its guests.</summary>
        bool GetSplitBetweenPersons();

        /// <summary>The ids of the order's guests.</summary>
        IEnumerable<Guid> GetGuestsIds();
    }
}
