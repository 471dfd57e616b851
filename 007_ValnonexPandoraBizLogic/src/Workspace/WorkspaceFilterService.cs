/*
 * Narrows query where conditions to the caller's current workspace, which comes from a request
 * header parsed as a Guid. AddWorkspaceFilter handles a data definition, or the class on the other
 * side of a relation, and AddWorkspaceFilterForCi handles a configuration item through its related
 * classes. Both look up a per-class condition template, put the workspace Guid into it and AND it
 * onto the existing condition. When workspaces are enabled, the header holds Guid.Empty and the
 * user is not an admin, the fallback path returns a condition that matches nothing. Otherwise the
 * input comes back unchanged.
 */
using System;
using System.Collections.Generic;

using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Workspace;
using Valnonex.Persistence.Contracts;
using Valnonex.WebApi.Contracts;

using talnerex.SPS.Utility.GlobalConfiguration;

using static System.String;

namespace Valnonex.Pandora.BizLogic.Workspace
{
    /// <summary>
    /// Filters an existing where condition by 
    /// appending a workspace filter depending on the provided data definition
    /// </summary>
    public class WorkspaceFilterService : IWorkspaceFilterService
    {
        /// <summary>
        /// Request header holding the current workspace Guid; WorkspaceService reads the same
        /// header name.
        /// </summary>
        private const string WorkspaceHeaderIdentifier = "mx-user-current-workspace";
        private readonly ISchemaServiceReader _schemaServiceReader;
        private readonly IRequestPropertiesProvider _requestPropertiesProvider;
        private readonly IPandoraUserProfile _userProfile;

        /// <summary>
        /// Read on every access, so the EnableWorkspaces flag is always taken from the current
        /// global configuration.
        /// </summary>
        private static ServiceDeskConfigurationInfo ServiceDeskConfiguration =>
            GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

        /// <summary>
        /// Workspace filter per data definition, {0} is placeholder for CurrentWorkspaceHeader,
        /// eg. "Workspace = '{0}'" -> "Workspace = 'CurrentWorkspaceHeader'"
        /// </summary>
        private readonly Dictionary<string, string> _conditionsPerDd =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
                { "SPSActivityClassBase", "JOIN([Schema-PC-SPSScCategoryType-SPSScCategoryClassBase-Parent], L.Category = R.Child)" +
                                          ".JOIN(SPSScCategoryClassBase, L.Parent = R.ID)" +
                                          ".Workspace = '{0}'"},
                { "SPSActivityTemplateClassBase", "Workspace = '{0}'"},
                { "SPSScCategoryClassBase", "JOIN([Schema-PC-SPSScCategoryType-SPSScCategoryClassBase-Parent], L.ID = R.Child)" +
                                          ".JOIN(SPSScCategoryClassBase, L.Parent = R.ID)" +
                                          ".Workspace = '{0}'"},
                { "SVCServiceLevelAgreementClassBase", "AttachedCategories[ID is null or JOIN([Schema-PC-SPSScCategoryType-SPSScCategoryClassBase-Parent], L.ID = R.Child)" +
                                                       ".JOIN(SPSScCategoryClassBase, L.Parent = R.ID)" +
                                                       ".Workspace = '{0}']"},
                { "SVMKBArticleClassBase", "Categories[ID is null or JOIN([Schema-PC-SPSScCategoryType-SPSScCategoryClassBase-Parent], L.ID = R.Child)" +
                                           ".JOIN(SPSScCategoryClassBase, L.Parent = R.ID)" +
                                           ".Workspace = '{0}']"},
                { "SVMEmailTemplateClassBase", "Workspace = '{0}'"},
                { "SVMEmailSignatureClassBase", "Workspace = '{0}'"},
                { "ESMKBArticleTemplateClass", "Workspace = '{0}'"},
                { "SPSQuickCallClassBase", "Workspace = '{0}'"},
                { "SVMChangeTemplateClassBase", "InWorkspace = '{0}'"},
                { "CTMMemorandumClassBase",  "JOIN([Schema-PC-SPSScCategoryType-SPSScCategoryClassBase-Parent], L.Category = R.Child)" +
                                             ".JOIN(SPSScCategoryClassBase, L.Parent = R.ID)" +
                                             ".Workspace = '{0}'"},
            };

        public WorkspaceFilterService(ISchemaServiceReader schemaServiceReader, IRequestPropertiesProvider requestPropertiesProvider, IPandoraUserProfile userProfile)
        {
            _schemaServiceReader = schemaServiceReader;
            _requestPropertiesProvider = requestPropertiesProvider;
            _userProfile = userProfile;
        }

        /// <summary>
        /// Returns whereCondition, whereCondition combined with a workspace condition, or a
        /// match-nothing condition. The class name is matched against the template table without
        /// regard to case.
        /// </summary>
        public string AddWorkspaceFilter(string whereCondition, string ddName, string relationName = null)
        {
            // If this is a relation "search", grab the name of the other class
            var relation = relationName != null && _schemaServiceReader.ClassExists(ddName) && _schemaServiceReader.ClassHasAttribute(ddName, relationName);
            if (relation)
            {
                // From here ddName is the related class, and the lookup below uses that class's
                // template. It becomes null if the attribute entry is null, and then the method
                // takes the fallback path.
                ddName = _schemaServiceReader.GetDataDefinitionByName(ddName).AttributeTable[relationName]?.RelationOtherSide.Name;
            }

            Guid workspaceId = Guid.Empty;
            string condition;

            // Any failed check leads to the fallback. The header is parsed again there, and "1=2"
            // is returned only when the Guid parses as Guid.Empty and the user is not an admin.
            // For example, with header 00000000-0000-0000-0000-000000000000, a non-admin user and
            // whereCondition "Status = 1" on a class with no template, the result is "(Status = 1)
            // AND (1=2)".
            if (!ServiceDeskConfiguration.EnableWorkspaces
                || ddName == null
                || !TryToGetWorkspaceId(out workspaceId)
                || !_conditionsPerDd.TryGetValue(ddName, out condition))
            {
                // Workspace not required here
                if (ServiceDeskConfiguration.EnableWorkspaces &&
                    TryToGetWorkspaceId(out workspaceId) &&
                    workspaceId == Guid.Empty &&
                    !_userProfile.IsAdmin)
                {
                    // Second level only allowed for administrators
                    return IsNullOrWhiteSpace(whereCondition) ? "1=2" : $"({whereCondition}) AND (1=2)";
                }

                // Workspaces are off, the header is missing or not a Guid, or the class has no
                // template and the caller may see all records.
                return whereCondition;
            }

            // Format condition for given workspace id
            condition = Format(condition, workspaceId);

            // Both sides are wrapped in parentheses so that an OR inside either one cannot change
            // the AND. For example, "Status = 1" with template "Workspace = '{0}'" and Guid g
            // gives "(Status = 1) AND (Workspace = 'g')", and an empty or blank input gives just
            // "Workspace = 'g'".
            return IsNullOrWhiteSpace(whereCondition) ? condition : $"({whereCondition}) AND ({condition})";
        }

        /// <summary>
        /// Filters records based on the workspace where they are assigned
        /// </summary>
        public string AddWorkspaceFilterForCi(string whereCondition, string ciName)
        {
            Guid workspaceId = Guid.Empty;

            // The first branch needs workspaces enabled, a non-null name, a parseable header and
            // an existing type. If any of these fails, the admin check below runs instead.
            if (ServiceDeskConfiguration.EnableWorkspaces
                && ciName != null
                && TryToGetWorkspaceId(out workspaceId)
                && _schemaServiceReader.TypeExists(ciName))
            {
                // Iterate through related classes of the ci
                foreach (var relatedClass in _schemaServiceReader.GetConfigurationItemByName(ciName).RelatedClasses)
                {
                    string condition;
                    // Only the first related class that has a template is used. Later matches are
                    // ignored, and the order comes from RelatedClasses.
                    if (_conditionsPerDd.TryGetValue(relatedClass.Name, out condition))
                    {
                        // If this class has some workspace filter
                        condition = "Related" + relatedClass.Name + "[" + Format(condition, workspaceId) + "]";
                        // The template is scoped to the relation by prefixing "Related" and the
                        // class name. For example, a related SPSQuickCallClassBase gives
                        // "RelatedSPSQuickCallClassBase[Workspace = 'g']".
                        return IsNullOrWhiteSpace(whereCondition) ? condition : $"({whereCondition}) AND ({condition})";
                    }
                }

                // None of the related classes has a template, so no workspace restriction applies.
                return whereCondition;
            }

            // This is the same non-admin Guid.Empty rule as in AddWorkspaceFilter, so a
            // second-level request from a non-admin user yields no rows.
            if (ServiceDeskConfiguration.EnableWorkspaces
                && TryToGetWorkspaceId(out workspaceId)
                && workspaceId == Guid.Empty
                && !_userProfile.IsAdmin)
            {
                // Second level only allowed for administrators
                return IsNullOrWhiteSpace(whereCondition) ? "1=2" : $"({whereCondition}) AND (1=2)";
            }
            return whereCondition;
        }

        /// <summary>
        /// Returns true only when the header is present and parses as a Guid. A header that parses
        /// to Guid.Empty also counts as success, which is what the admin checks depend on.
        /// </summary>
        private bool TryToGetWorkspaceId(out Guid workspaceId)
        {
            // This assignment gives the out value a definite Guid.Empty when the header is absent,
            // because TryParse is not reached then.
            workspaceId = Guid.Empty;
            string header = _requestPropertiesProvider.GetHeader(WorkspaceHeaderIdentifier);
            return header != null && Guid.TryParse(header, out workspaceId);
        }
    }
}
