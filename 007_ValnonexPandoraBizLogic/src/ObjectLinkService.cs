/*
 * Builds a relative UI link that opens one object in a search-page dialog, picking the link
 * template by entity name and mode. GetObjectLink forms a key from the entity name and the numeric
 * mode, looks it up in a fixed static table of templates, and fills that template with the
 * object's ID; any pair with no entry yields null.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    public class ObjectLinkService : IObjectLinkService
    {
        class UuxTypeTemplate
        {
            public UuxTypeTemplate(string appName, Guid navigationID, Guid dialogID, string typeName, string viewType)
            {
                AppName = appName;
                NavigationID = navigationID;
                DialogID = dialogID;
                TypeName = typeName;
                ViewType = viewType;
            }

            public string AppName { get; }
            public Guid NavigationID { get; }
            public Guid DialogID { get; }
            public string TypeName { get; }
            public string ViewType { get; }

            /// <summary>
            /// The view options are a JSON object whose braces are percent-encoded as %7B and %7D
            /// while its quotes stay literal; archived is fixed at 0.
            /// </summary>
            public string GetObjectLink(Guid objectID) =>
                $"/app-{AppName}/search-page/{NavigationID}/nofilter/?view-options=%7B\"objectId\":\"{objectID}\",\"dialogId\":\"{DialogID}\",\"navigationId\":\"{NavigationID}\",\"archived\":\"0\",\"type\":\"{TypeName}\",\"viewType\":\"{ViewType}\"%7D";

            public override string ToString() => GetObjectLink(Guid.Empty);
        }

        static readonly IReadOnlyDictionary<string, UuxTypeTemplate> _uuxTypeTemplates = new Dictionary<string, UuxTypeTemplate>
        {
            {"SPSActivityTypeIncident_1", new UuxTypeTemplate("SelfServicePortal", new Guid("e61b9304-1ce1-e511-dd9b-74d02b9d869c"), new Guid("60d682d9-5ba6-cfb5-dd4b-08d33b966389"), "SPSActivityTypeIncident", "preview")},
            {"SPSActivityTypeIncident_2", new UuxTypeTemplate("ServiceDesk", new Guid("8628772e-6930-e511-14a9-00248cfe5192"), new Guid("3b4c23df-08e7-c3bd-be7c-08d33f5dcbe1"), "SPSActivityTypeIncident", "preview")},
        };

        public string GetObjectLink(ObjectLinkInfo info)
        {
            // For example, EntityName SPSActivityTypeIncident with a Mode whose integer value is 2
            // gives the key SPSActivityTypeIncident_2 and so the ServiceDesk template.
            var templateKey = $"{info.EntityName}_{(int) info.Mode}";
            return _uuxTypeTemplates.TryGetValue(templateKey, out var template) ? template.GetObjectLink(info.ObjectID) : null;
        }
    }
}
