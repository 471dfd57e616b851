// Stand-in for the application platform: how search criteria are combined.
namespace talnerex.SPS.Contracts.Base.CommonTypes
{
    public enum SearchLogicalOperator
    {
        NotSet = 0,
        AND = 1,
        OR = 2
    }
}
