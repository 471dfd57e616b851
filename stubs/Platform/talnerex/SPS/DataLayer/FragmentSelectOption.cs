// Stand-in for the application platform: which fragments an object request loads.
namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// The stand-in's <see cref="ObjectRequest"/> loads every fragment of the type plus the requests in
    /// its FragmentRequestList whatever the option; the names the callers use share the values below.
    /// </summary>
    public enum FragmentSelectOption
    {
        All = 0,
        AllMissingFragments = 1,
        Specified = 2,
        ReadOnlyFragmentSelect = 2,
        r_UseOverriddenFragmentListForRequest = 2
    }
}
