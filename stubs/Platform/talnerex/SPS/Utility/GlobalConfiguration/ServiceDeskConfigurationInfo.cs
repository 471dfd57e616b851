// Stand-in for the application platform: service desk settings of the global configuration.
namespace talnerex.SPS.Utility.GlobalConfiguration
{
    public class ServiceDeskConfigurationInfo : ServiceDeskConfigurationAttributes
    {
        public bool RemoveNewInformationReceivedFlagWhenAcceptForAllUsers { get; private set; }
        public bool RemoveNewInformationReceivedFlagWhenEditingForAllUsers { get; private set; }
        public bool RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers { get; private set; }
        public bool RemoveNewInformationReceivedFlagWhenOpeningPreview { get; private set; }
        public bool UseFtsInServiceDesk { get; private set; }
        public bool UseFtsInSsp { get; private set; }
        public bool EnableWorkspaces { get; private set; }
        public string CallTrackerAdditionalPhoneNumberAttributes { get; private set; }

        public override void Reload()
        {
            base.Reload();
            RemoveNewInformationReceivedFlagWhenAcceptForAllUsers = Flag("RemoveNewInformationReceivedFlagWhenAcceptForAllUsers");
            RemoveNewInformationReceivedFlagWhenEditingForAllUsers = Flag("RemoveNewInformationReceivedFlagWhenEditingForAllUsers");
            RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers = Flag("RemoveNewInformationReceivedFlagWhenTakeOverforAllUsers");
            RemoveNewInformationReceivedFlagWhenOpeningPreview = Flag("RemoveNewInformationReceivedFlagWhenOpeningPreview");
            UseFtsInServiceDesk = Flag("UseFtsInServiceDesk");
            UseFtsInSsp = Flag("UseFtsInSsp");
            EnableWorkspaces = Flag("EnableWorkspaces");
            CallTrackerAdditionalPhoneNumberAttributes = Text("CallTrackerAdditionalPhoneNumberAttributes");
        }
    }
}
