// Stand-in for the application platform: whether a request checks the caller's rights on the object.
namespace talnerex.SPS.DataLayer.Security
{
    /// <summary>
    /// The stand-in has no row security, so every value reads unsecured; the names the callers use
    /// for "do not check" share one value.
    /// </summary>
    public enum IsSecured
    {
        True = 0,
        Secured = True,
        False = 1,
        No = False,
        None = False,
        NotSecured = False,
        DoNotSecure = False,
        UnSecure = False,
        i_IsNotObjectSecured = False,
        Silent = 2
    }
}
