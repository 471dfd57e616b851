/*
 * Numbers filter comparison operators from 1. No member sits at 18 or 19, between ExcludesWildcard
 * at 17 and Wildcard at 20, and no member is 0, so default(QueryFilterOperator) names no operator.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public enum QueryFilterOperator
    {
        Equals = 1,
        NonEquals = 2,
        LowerThan = 3,
        LowerThanOrEquals = 4,
        GreaterThan = 5,
        GreaterThanOrEquals = 6,
        Contains = 7,
        StartsWith = 8,
        EndsWith = 9,
        In = 10,
        NotIn = 11,
        Between = 12,
        BetweenFlexDate = 13,
        IsEmpty = 14,
        IsNotEmpty = 15,
        NotContains = 16,
        ExcludesWildcard = 17,
        Wildcard = 20,
        ContainsAnyWord = 21,
        ContainsAllWords = 22,
        DoesNotContainAnyWord = 23,
        DoesNotContainAllWords = 24,
        // Members the business logic (part 007) uses.
        CONTAINS = 1000,
        ENDS_WITH = 1001,
        IsNotNull = 1002,
        IsNull = 1003,
        LIKE = 1004,
        NotBetween = 1005,
        STARTS_WITH = 1006,
    }
}
