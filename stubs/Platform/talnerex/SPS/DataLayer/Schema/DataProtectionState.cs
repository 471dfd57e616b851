// Stand-in for the application platform: how far a data item (object or fragment) is protected from change.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum DataProtectionState
    {
        None = 0,
        ReadOnly = 1,
        NotDeletable = 2
    }
}
