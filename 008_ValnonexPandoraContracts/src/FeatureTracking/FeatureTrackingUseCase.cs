/*
 * Numbers tracked use cases in groups with gaps between them: 1 to 4 for help, then 10, 20 and 30,
 * 71 to 74, 100 to 102, 200 and 201, and 205. None is 0 and so the default.
 */
namespace Valnonex.Pandora.Contracts.FeatureTracking
{
    public enum FeatureTrackingUseCase
    {
#pragma warning disable 1591
        None = 0,

        //Contextual Help
        PreventTicket = 1,
        Withdrawn = 2,
        HelpToResolve = 3,
        TraditionallyResolved = 4,

        //AI Agents
        AiAgents = 10,

        //Reporting
        ReportingToolkit = 20,

        //Knowledge Discovery
        KnowledgeDiscoveryForEndUsers = 30,

        //Document Generation
        DocumentGenerationPdfByApi = 71,
        DocumentGenerationPdfByWd = 72,
        DocumentGenerationHtmlByApi = 73,
        DocumentGenerationHtmlByWd = 74,

        //Global Search
        GlobalSearch = 100,

        //Feedback
        LikeSearch = 101,
        DislikeSearch = 102,

        //Login user
        UserLoginSuccess = 200,
        UserLoginFailed = 201,

        //Teams Integration
        TeamsPushNotificationSent = 205
    }
}
