// Stand-in for the application platform: which part of a role's security settings is read or written.
namespace talnerex.SPS.BizLayer.Database
{
    public enum RoleSecurityScope
    {
        /// <summary>The rules per object type.</summary>
        Type = 0,
    }
}
