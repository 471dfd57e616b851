// Client-side copy of the service repository data contract (the designer calls the service remotely).
namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>A string resource of a workflow component: its key and default value.</summary>
    public class StringResource
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
