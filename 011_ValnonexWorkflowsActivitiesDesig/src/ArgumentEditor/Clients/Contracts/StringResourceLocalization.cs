// Client-side copy of the service repository data contract (the designer calls the service remotely).
namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>The text of a string resource in one language.</summary>
    public class StringResourceLocalization
    {
        public string Value { get; set; }
    }
}
