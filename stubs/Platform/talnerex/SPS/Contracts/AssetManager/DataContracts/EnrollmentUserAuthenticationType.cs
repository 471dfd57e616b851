// Stand-in for the application platform: how an enrolled user signs in (the member names of both SDK versions; names of the same sign-in share a value).
namespace talnerex.SPS.Contracts.AssetManager.DataContracts
{
    public enum EnrollmentUserAuthenticationType
    {
        AD = 0,
        PasscodeAndInternalLogon = 1,
        ProxyAuthentication = PasscodeAndInternalLogon,
        Plain = 2,
        BasicAuthentication = Plain,
        Passcode = 3,
        TokenOnly = Passcode,
    }
}
