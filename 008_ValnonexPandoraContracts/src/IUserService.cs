/*
 * Finds users either as minimal display details, by filter with a top count or by ids, or as full
 * user data. Full data can be narrowed by an optional where expression, column-value parameters
 * and a predicate.
 */
using Valnonex.Pandora.Contracts.User;
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IUserService
    {
        UserMinimumDisplayInfo[] GetAvailableUserDetails(string filter, int top);
        UserMinimumDisplayInfo[] GetAvailableUserDetailsById(string[] ids);

        UserData[] GetUsers(string whereExpression = null, (string ColumnName, object Value)[] parameters = null, Func<UserData, bool> postFilter = null);
        UserData[] GetUsersByAccount(string whereExpression = null, (string ColumnName, object Value)[] parameters = null, Func<UserData, bool> postFilter = null);
    }
}
