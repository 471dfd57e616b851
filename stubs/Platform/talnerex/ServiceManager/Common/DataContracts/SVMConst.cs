// Stand-in for the application platform: the legacy service manager's schema IDs and names (the Host seed defines the same IDs; the six activity types of a queue are those 010's queue statistics name; activity class, user class, computer and service types are those the 006/013 seed blocks use).
using System;

namespace talnerex.ServiceManager.Common.DataContracts
{
    public static class SVMConst
    {
        public static readonly Guid IncidentTypeId = new Guid("FE098714-AC94-47F1-9724-DF5BAC86B3FB");
        public static readonly Guid ProblemTypeId = new Guid("2BD82345-74D9-4FA5-9159-9FD506343CC7");
        public static readonly Guid TaskTypeId = new Guid("AE98D261-1761-4CDB-8675-9C1947799AD1");
        public static readonly Guid ServiceRequestTypeId = new Guid("173ADD94-1FF9-E611-E182-60E327035D31");
        public static readonly Guid ChangeRequestTypeId = new Guid("036888D0-7E44-4E0B-8572-F53E76D10826");
        public static readonly Guid TicketTypeId = new Guid("13F950A8-F2F8-E611-E182-60E327035D31");
        public static readonly Guid KbArticleClassId = new Guid("1F3EF283-8D1A-5B07-B7B3-8BD539217182");
        public static readonly Guid ActivityClassBaseId = new Guid("06000000-0000-4000-8C00-00000000000F");
        public static readonly Guid SPSScRoleClassBaseId = new Guid("AEC22933-E3D4-59A6-A2C5-DDB713DAFE50");
        public static readonly Guid CommunicationClassId = new Guid("25EBBE0D-288D-581D-9F63-B4072F250A97");
        public static readonly Guid ChangeApprovalTypeId = new Guid("1A0904FC-E7DD-582D-A646-36CC0F09C66A");
        public static readonly Guid UserClassId = new Guid("06000000-0000-4000-8C00-00000000000B");
        public static readonly Guid ServiceTypeID = new Guid("13000000-0000-4000-8E00-000000000002");
        public static readonly Guid ServiceSetTypeID = new Guid("3B324C7F-974B-585E-A703-87C7FB7C26D4");
        public static readonly Guid ServiceBundleTypeID = new Guid("9108D5CE-C184-5A23-98C5-7C205BAA2854");
        public static readonly Guid SPSPrinterTypeID = new Guid("39D8776D-47E7-525D-BA08-E6D83DB863E2");
        public static readonly Guid SPSPortableStorageTypeID = new Guid("6153E0E8-9C56-5680-B9C5-E3FF87541D7D");
        public static readonly Guid SPSMonitorTypeID = new Guid("954CE3A7-4B1C-5EAE-91F0-748C885AD3DE");
        public static readonly Guid SPSComputerTypeID = new Guid("13000000-0000-4000-8E00-000000000001");
        public static readonly Guid SPSAssetTypeSIMID = new Guid("E1A7C1FC-59F3-5CDB-93FB-3176B5F43D3A");
        public static readonly Guid SPSAssetTypeNetworkDeviceID = new Guid("2C39B13B-86C0-58F4-9C4E-A5AEB1439ED5");
        public static readonly Guid SPSAssetTypeID = new Guid("04A3B849-86DE-5060-88D4-C2D0DAC3F9A0");
        public static readonly Guid SPSAssetTypeGenericPeripheralDeviceID = new Guid("0A973837-47DA-5D8A-A0A6-79663AC7C054");
        public static readonly Guid ConfigurationGroupTypeID = new Guid("66F653AE-9B41-5E52-A9CA-1B4C7D9A2149");
        public static readonly Guid CR_Ticket_Move_To_Workspace = new Guid("C6D8CF63-88F5-5DCD-90BF-AEDA6D84853A");
        public static readonly Guid CR_Incident_ProposeMajor_Id = new Guid("9794BE6A-2CFA-5013-B017-05BA21CB1E71");
        public static readonly Guid AnnouncementTypeId = new Guid("9D7DD6DE-2D89-5F24-8ABE-7AD06878B582");
        public const string SPSActivityClassBase = "SPSActivityClassBase";
        public const string SPSCommonClassBase = "SPSCommonClassBase";
        public const string SPSArticleClassBase = "SPSArticleClassBase";
        public const string SPSUserClassBase = "SPSUserClassBase";
        public const string JournalClassName = "SPSJournalClassBase";
    }
}
