/*
 * Holds the SQL text for importing SaaS application data through session temp tables. The four
 * CREATE statements set up tables that the caller fills. The upsert procedure calls take no
 * parameters. The synchronize update links usage rows to applications by their source ID.
 */
namespace Valnonex.LicenseManager.BizLogic.Helpers.Queries
{
    internal static class ImportSaaSApplicationsQueries
    {
        /// <summary>
        /// The leading # makes these local temp tables in SQL Server, visible only to the session
        /// that created them. These names must match the CREATE TABLE text below.
        /// </summary>
        public const string SaasApplicationsImportTempTable = "#SaasApplicationsImportTempTable";
        public const string SaasSourcesImportTempTable = "#SaasSourcesImportTempTable";
        public const string SaasUsersStatImportTempTable = "#SaasUsersStatImportTempTable";
        public const string SaasApplicationUsagesImportTempTable = "#SaasApplicationUsagesImportTempTable";

        /// <summary>
        /// Rows inserted without IsNew or State get 0 and 231.
        /// </summary>
        public static readonly string CreateSaaSApplicationsImportTempTableQuery =
            @"CREATE TABLE #SaasApplicationsImportTempTable
        (
            ID UNIQUEIDENTIFIER NULL,
            [ObjID] UNIQUEIDENTIFIER NULL,
            SourceTool NVARCHAR(100) NULL,
            SourceID NVARCHAR(100) NULL,
            ApplicationSourceID NVARCHAR(100) NULL,  
            [Name] NVARCHAR(500) NULL,
            Publisher NVARCHAR(200) NULL,
            Category NVARCHAR(200) NULL,
            PortfolioType INT NULL,
            Users INT NULL,
            ActiveUsers INT NULL,
            LastUsed DATETIME NULL,
            DiscoveredAt DATETIME NULL,
            Description NVARCHAR(MAX) NULL,
            HomePageUrl NVARCHAR(500) NULL,
            AboutUrl NVARCHAR(500) NULL,
            SecurityUrl NVARCHAR(500) NULL,
            GDPRUrl NVARCHAR(500) NULL,
            PricingPageUrl NVARCHAR(500) NULL,
            TermsOfServiceUrl NVARCHAR(500) NULL,
            PrivacyPolicyUrl NVARCHAR(500) NULL,
            CookiePolicyUrl NVARCHAR(500) NULL,
            IsNew BIT DEFAULT(0),
            [State] INT DEFAULT(231)
        );";
        
        /// <summary>
        /// Each source row refers to an application through ApplicationSourceID, not through an ID.
        /// </summary>
        public static readonly string CreateSaaSSourcesImportTempTableQuery =
            @"CREATE TABLE #SaasSourcesImportTempTable
        (
            ApplicationSourceID NVARCHAR(100) NOT NULL,
            Source NVARCHAR(200) NOT NULL,
            LastUsed DATETIME NULL
        );";
        
        /// <summary>
        /// Holds one user count per application source ID and month. Month is nullable but
        /// UsersCount is not.
        /// </summary>
        public static readonly string CreateSaaSUsersStatImportTempTableQuery =
            @"CREATE TABLE #SaasUsersStatImportTempTable
        (
            ApplicationSourceID NVARCHAR(100) NOT NULL,
            [Month] DATETIME NULL,
            UsersCount INT NOT NULL
        );";
        
        /// <summary>
        /// Usage rows refer to their application and user by source IDs. Sources is stored as free
        /// text of any length.
        /// </summary>
        public static readonly string CreateSaaSApplicationUsagesImportTempTableQuery =
            @"CREATE TABLE #SaasApplicationUsagesImportTempTable
        (
            UsageID NVARCHAR(100) NOT NULL,
            ApplicationSourceID NVARCHAR(100) NOT NULL,
            UserSourceID NVARCHAR(100) NOT NULL,
            UserName NVARCHAR(100) NULL,
            UserEmail NVARCHAR(100) NULL,
            Department NVARCHAR(200) NULL,
            Country NVARCHAR(100) NULL,
            Sources NVARCHAR(MAX) NULL,
            LastActivity DATETIME NULL
        );";

        /// <summary>
        /// Fills the Application link only where it is still null, by matching ApplicationID to the
        /// application's SourceID. Rows that are already linked are left alone, so the update can
        /// be run again.
        /// </summary>
        public static readonly string SynchronizeApplicationUsagesQuery = @"
            UPDATE usage
            SET 
                usage.Application = app.ID
            FROM dbo.SCIApplicationUsageClassBase usage
            INNER JOIN dbo.SCIApplicationClass app ON usage.ApplicationID = app.SourceID
            WHERE usage.Application IS NULL AND app.ID IS NOT NULL";

        /// <summary>
        /// These calls pass no arguments. Any input has to come from state in the same session.
        /// </summary>
        public static readonly string ExecuteSaaSApplicationsUpsertSP = "EXEC [dbo].[usp_LCM_UpsertSaaSApplications]";
        public static readonly string ExecuteSaaSSourcesUpsertSP = "EXEC [dbo].[usp_LCM_UpsertSaaSApplicationSources]";
        public static readonly string ExecuteSaaSUsersStatUpsertSP = "EXEC [dbo].[usp_LCM_UpsertSaaSApplicationUsageReport]";
        public static readonly string ExecuteSaaSApplicationUsagesUpsertSP = "EXEC [dbo].[usp_LCM_UpsertSaaSApplicationUsages]";
    }
}
