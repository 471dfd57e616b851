// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Context handed to entity behaviours while a record is saved or removed.</summary>
    public class BehaviorActionContext
    {
    }
}
