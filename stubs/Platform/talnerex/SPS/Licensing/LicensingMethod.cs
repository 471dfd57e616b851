// Stand-in for the application platform: how a licensed product is counted (the certificate's licensing method).
namespace talnerex.SPS.Licensing
{
    public enum LicensingMethod
    {
        Users = 1,
        Assets = 5
    }
}
