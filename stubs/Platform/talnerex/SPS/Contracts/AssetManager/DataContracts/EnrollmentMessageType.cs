// Stand-in for the application platform: how an enrolment message reaches the user (the member names of both SDK versions; SMS/Sms and EMail/Email name the same value).
namespace talnerex.SPS.Contracts.AssetManager.DataContracts
{
    public enum EnrollmentMessageType
    {
        SMS = 1,
        Sms = SMS,
        EMail = 2,
        Email = EMail,
    }
}
