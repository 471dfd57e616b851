// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common.Security
{
    /// <summary>The user a check or query is made for.</summary>
    public interface IUserOwnership
    {
        Guid UserId { get; }
    
        bool IsAdmin { get; }
    
        string[] Roles { get; }
    
        Guid OrgUnit { get; }
    
        Guid Location { get; }
    }
}
