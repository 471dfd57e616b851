// Stand-in for the application platform: how a recipient receives a mail (to, copy, blind copy).
namespace talnerex.SPS.Contracts.Alerting
{
    public enum ReceptionKind
    {
        To = 0,
        CC = 1,
        BCC = 2
    }
}
