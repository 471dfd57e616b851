/*
 * Numbers tracked features by group: AI 1 to 5, search 6, document generation 7, reporting 20 and
 * 21, AI agents 30 to 32, AI actions 100, 101, 103 and 104 with no member at 102, and Teams 200.
 * None is 0.
 */
namespace Valnonex.Pandora.Contracts.FeatureTracking
{
    public enum FeatureType
    {
        None = 0,
        // AI
        AutoTranslation = 1,
        AutoEnhance = 2,
        ShowRelevantKBs = 3,
        AISearch = 4,
        AIAssist = 5,

        // Search
        Search = 6,
        
        // Document Generation
        DocumentGeneration = 7,

        // Reporting
        ViewReport = 20,
        ReportDrillDown = 21,

        // AI-Agents
        AiAgentMessage = 30,
        HumanAgentMessage = 31,
        WidgetOpened = 32,

        // AI Action
        AiActionTextTranslation = 100,
        AiActionTicketCategorization = 101,
        AiActionTicketClassification = 103,
        AiActionTicketImpactAndUrgencyDetection = 104,
        
        // Teams
        TeamsIntegration = 200
    }
}
