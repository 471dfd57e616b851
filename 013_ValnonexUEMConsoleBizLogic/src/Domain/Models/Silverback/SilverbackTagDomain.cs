namespace Valnonex.UEMConsole.Domain.Models.Silverback
{
    /// <summary>
    /// A tag of the mobile device management server.
    /// </summary>
    public class SilverbackTagDomain
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
