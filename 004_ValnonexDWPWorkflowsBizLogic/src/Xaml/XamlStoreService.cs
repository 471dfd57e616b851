/*
 * Stores workflow XAML as a versioned component. RegisterXamlVersion either adds a version to an
 * existing component or registers a new one under a unique title and a generated name, and may set
 * its version numbers. It then releases current versions, reads the component back and finds the
 * XAML row id with a direct query. The result holds the component id, the XAML row id, the
 * released version id and the current version numbers. The title check and the row lookup query
 * the database provider directly, and the component repository is resolved lazily.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.DWP.Workflows.Contracts.Xaml;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.DWP.Workflows.BizLogic.Extensions;

namespace Valnonex.DWP.Workflows.BizLogic.Xaml
{
    /// <summary>
    /// Represents an storer that persists xaml definition.
    /// </summary>
    public class XamlStoreService(IDependencyResolver dependencyResolver, IDbProvider dbProvider, IXamlComponentService xamlComponentSvc) : IXamlStoreService
    {
        /// <summary>
        /// Resolved on first use; only HandleUnboundedVersion needs it.
        /// </summary>
        private readonly Lazy<IXamlComponentRepository> _xamlComponentRepository = new(dependencyResolver.Get<IXamlComponentRepository>);
        private const string XamlTableName = "PLSLXamlComponentClassBase";
        /// <summary>
        /// Stores the xaml and return its ID, with the purpose of return a workflow.
        /// </summary>
        /// <returns>Returns a object containing the following items: ObjectId, ExpressionObjectId, PackageId, CurrentVersionMajor, CurrentVersionMinor</returns>
        public (Guid ObjectId, Guid ExpressionObjectId, Guid PackageId, int CurrentVersionMajor,
                int CurrentVersionMinor)
            RegisterXamlVersion(RegisterXamlInfo registerInfo)
        {
            Guid objectId;
            XamlComponentInfo component;
            // The component service calls run inside this security context, which is disposed at
            // the end of the block; the row lookup after it uses GetUnsecureData outside that
            // scope.
            using (dependencyResolver.Get<IBizLogicSecurityContext>())
            {
                // A given Id means a new version of an existing component; otherwise a new
                // component is registered.
                if (registerInfo.Id.HasValue)
                {
                    objectId = registerInfo.Id.Value;
                    xamlComponentSvc.RegisterVersion(new()
                    {
                        IsMajorVersion = registerInfo.IsMajorVersion,
                        ComponentId = objectId,
                        Xaml = registerInfo.Xaml,
                        Comment = registerInfo.Comment
                    });
                }
                else
                {
                    // An empty category Guid falls back to DefaultCategory.
                    var registerXamlComponentInfo = new RegisterXamlComponentInfo()
                    {
                        Type = ComponentType.ServiceRepositoryDrivenWorkflow,
                        IntegrationContext = registerInfo.IntegrationContext,
                        Title = GenerateUniqueTitle(registerInfo.Title),
                        Xaml = registerInfo.Xaml,
                        CategoryId = registerInfo.Category != Guid.Empty
                            ? registerInfo.Category
                            : DefaultCategory,
                        Icon = registerInfo.Icon,
                    };
                    // The name is derived from the title that was already made unique.
                    registerXamlComponentInfo.Name = GetWorkflowNameFromTitle(registerXamlComponentInfo.Title);
                    
                    objectId = xamlComponentSvc.Register(new[] { registerXamlComponentInfo });

                    // Version numbers are applied only when both major and minor are supplied.
                    if (registerInfo.MajorVersion.HasValue && registerInfo.MinorVersion.HasValue)
                    {
                        HandleUnboundedVersion(objectId, registerInfo.MajorVersion.Value, registerInfo.MinorVersion.Value, registerInfo.IsMajorVersion);
                    }
                }

                // Register only returns the object ID, so the version information is read from the component
                xamlComponentSvc.ReleaseCurrentVersions(new[] { objectId });
                // Register returns only the id, so the component is read back to get its version
                // data after release.
                component = xamlComponentSvc.GetComponent(objectId);
            }

            // Finds the XAML row whose Expression-ObjectID equals the component id. FirstOrDefault
            // gives Guid.Empty when there is no row.
            var xamlId = dbProvider.GetUnsecureData(XamlTableName, "ID, [Expression-ObjectID] AS ObjectId", $"[Expression-ObjectID] = '{objectId}'",
                dataRow => Guid.Parse(dataRow["ID"].ToString())).FirstOrDefault();

            if (component is null || xamlId == Guid.Empty)
            {
                throw new PandoraException($"Xaml with ID = '{objectId}' was not found");
            }

            // PackageId is the id of the released version.
            return (objectId, xamlId, component.ReleasedVersion.Id, component.CurrentVersion.MajorVersion, component.CurrentVersion.MinorVersion);
        }

        /// <summary>
        /// Loads every title that starts with the given title, with single quotes doubled for the
        /// SQL literal, and appends " (1)", " (2)" and so on until the title is unused. For
        /// example, with "Approve" and "Approve (1)" taken, the result is "Approve (2)". When no
        /// title matches, the title is returned unchanged.
        /// </summary>
        private string GenerateUniqueTitle(string title)
        {
            var iterableTitle = title;
            
            var titles = dbProvider
                .GetData(ComponentRepository<XamlComponentRecord>.PLSLComponentClassBase, "Title",
                    $"Title like '{title?.Replace("'", "''")}%'")
                .Rows.Cast<DataRow>().Select(r => r.Field<string>("Title")).ToList();

            if (titles.Count == 0)
                return iterableTitle;
            
            var i = 1;

            while (titles.Contains(iterableTitle))
                iterableTitle = $"{title} ({i++})";

            return iterableTitle;
        }
        
        /// <summary>
        /// Category used when the caller passes Guid.Empty.
        /// </summary>
        private static readonly Guid DefaultCategory = new Guid("B4F9BA8B-EDB9-E111-62A8-00261890E11F");
        /// <summary>
        /// Names over maxLength keep maxLength - 6 characters, then an underscore and a random
        /// number below 99999 (at most five digits). With 45 this gives 39 + 1 + 5 = 45 characters
        /// at most.
        /// </summary>
        private static string ShortenName(string n, int maxLength) => n.Length > maxLength ? $"{n.Substring(0, maxLength - 6)}_{new Random().Next(0, 99999)}" : n;
        
        private static string GetWorkflowNameFromTitle(string title)
        {
            // Removes every character except '.', '-', '_', digits and ASCII letters.
            var sanitizedTitle = System.Text.RegularExpressions.Regex.Replace(title, "[^\\x2E\\x2D\\x5F\\x30-\\x39\\x41-\\x5A\\x61-\\x7A]", "");

            var workflowName = $"{sanitizedTitle}_{DateTime.Now.Ticks}";
            // The current tick count is appended, and names without the "W_" prefix get it after
            // shortening. For example, "My Flow!" becomes "W_MyFlow_" followed by the ticks. Names
            // that already start with "W_" are not shortened.
            return workflowName.StartsWith("W_") ? workflowName : "W_" + ShortenName(workflowName, 45);
        }

        /// <summary>
        /// Sets the component's current version from the given numbers. A major version gives
        /// (major + 1, 0) and a minor one gives (major, minor + 1), so 2.3 becomes 3.0 or 2.4. The
        /// result is then saved through the repository.
        /// </summary>
        private void HandleUnboundedVersion(Guid xamlObjectId, int majorVersion, int minorVersion, bool isMajorVersion)
        {
            var component = _xamlComponentRepository.Value.Get(xamlObjectId);

            component.CurrentVersion.MajorVersion = isMajorVersion ? majorVersion + 1 : majorVersion;
            component.CurrentVersion.MinorVersion = isMajorVersion ? 0 : minorVersion + 1;

            _xamlComponentRepository.Value.Modify(ref component);
        }
    }
}
