namespace Valnonex.Pandora.Contracts.Audience
{
    /// <summary>
    /// Flat list of every member of an object's audience, inherited ones included.
    /// </summary>
    public class AudienceInfoResult
    {
        public bool Unrestricted { get; set; }

        public bool StrictAdminControl { get; set; }

        public AudienceInfoFull[] Data { get; set; }
    }
}
