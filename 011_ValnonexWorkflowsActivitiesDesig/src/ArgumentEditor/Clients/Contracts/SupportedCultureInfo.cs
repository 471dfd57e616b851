// Client-side copy of the service repository data contract (the designer calls the service remotely).
namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>A language the repository supports, with its flag image.</summary>
    public class SupportedCultureInfo
    {
        public int LCID { get; set; }

        public string Name { get; set; }

        public string Image { get; set; }

        public bool IsDefault { get; set; }
    }
}
