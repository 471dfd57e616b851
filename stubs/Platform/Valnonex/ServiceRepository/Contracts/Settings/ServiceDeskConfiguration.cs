// Stand-in for the application platform: service desk settings of the global configuration.
namespace Valnonex.ServiceRepository.Contracts.Settings
{
    public class ServiceDeskConfiguration
    {
        public bool RemoveNewInformationReceivedFlagWhenAcceptForAllUsers { get; set; }
        public bool RemoveNewInformationReceivedFlagWhenEditingForAllUsers { get; set; }
        public bool RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers { get; set; }
        public bool RemoveNewInformationReceivedFlagWhenOpeningPreview { get; set; }
        public bool UseFtsInServiceDesk { get; set; }
        public bool UseFtsInSsp { get; set; }
    }
}
