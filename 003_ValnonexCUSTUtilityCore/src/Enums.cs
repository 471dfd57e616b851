using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>How text longer than its column is shortened.</summary>
    public enum StringClip { None, Truncate, Ellipse }

    public enum StringCase { UpperCase, LowerCase }

    /// <summary>Time units in ticks (100 ns), for DateTime.Truncate.</summary>
    public enum TimeAsTicks : long
    {
        Millisecond = 10000L,
        Second = 10000000L,
        Minute = 600000000L,
        Hour = 36000000000L,
        Day = 864000000000L
    }

    /// <summary>Kinds (file extensions) of the schema transfer files.</summary>
    public enum SchemaFileKind { None, Pre, Tab, Sql, Group, Pickup, Class, Relation, Type, Dat, Cid, Cis, Localization, Del, Bin, Update, Post, Merge }

    /// <summary>Name prefixes of schema items by origin.</summary>
    public enum SchemaNamePrefix { None, Cust, CustMpl, CustRENVILIO, PlTo, PlCv }

    /// <summary>The ticket-like object types.</summary>
    public enum TicketingKind
    {
        Unknown, SpsActivityTypeBase, SpsActivityTypeIncident, SpsActivityTypeTicket, SpsActivityTypeServiceRequest,
        SpsActivityTypeGroupTicket, SvmChangeRequestType, SvmChangeApprovalType, SpsActivityTypeWorkflowTask,
        SvcApprovalTaskType, SvmKbArticleType
    }

    /// <summary>The Windows services of an installation.</summary>
    public enum ServiceApp
    {
        Common, CommonX86, Gateway, Scheduler, Worker, Uaf, W3SVC, WAS, IisAdmin, MessageQueuing, MsmqListenerAdapter,
        PipeListenerAdapter, TcpListenerAdapter, TcpPortSharingService, WebDeploymentAgentService,
        AppFabricCachingService, AppFabricEventCollectionService, AppFabricWorkflowManagementService
    }

    public enum ServiceInstallOperation { None, Install, Stop }

    public enum WindowsCommandKind { Management, Application, LegacyManagement, LegacyApplication }

    public enum MplApiResultStatus { Ok = 0, NotAllowed = 403 }

    public enum WebImageFormat { Png, Jpeg }

    public enum TransferItemFormat { Xml, Dat }

    /// <summary>Status of a certificate; Ok = 30 and Expired = 40 are stored as numbers.</summary>
    public enum CertificateStatus { Unknown = 0, Ok = 30, Expired = 40 }
}

namespace Valnonex.CUSTUtility.Core.ConfigurationProject
{
    public enum ExgaAssetInfoKind { Unknown, Image, Video, Document }

    public enum SetupDirectiveScriptTypes { Powershell, Sql }

    public enum SetupDirectiveScriptInstallationTypes { Before, After }
}

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>Where a schema item comes from.</summary>
    public enum SchemaContext { Unspecified, Platform, CustomerProject, PartnerProject, InternalProject, MarketplaceApp, MarketplaceUtility }
}
