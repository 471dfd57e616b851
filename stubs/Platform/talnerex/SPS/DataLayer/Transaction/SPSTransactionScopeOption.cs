// Stand-in for the application platform: how a transaction scope joins the running transaction.
namespace talnerex.SPS.DataLayer.Transaction
{
    public enum SPSTransactionScopeOption
    {
        Required = 0,
        RequiresNew = 1,
        Suppress = 2,
    }
}
