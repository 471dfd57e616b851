// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A stored record of the data layer.</summary>
    public class DbRecord
    {
    }
}
