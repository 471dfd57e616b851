using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts
{
    public partial class ContentWidgetTemplateInfo
    {
        public partial struct ContentWidgetTemplateInfoKey
        {
            /// <summary>
            /// The views as JSON and the data model extensions tell one version of a template from
            /// another.
            /// </summary>
            public ContentWidgetTemplateInfoKey(ContentWidgetTemplateInfo template)
            {
                Id = template.Id;
                Json = JsonConvert.SerializeObject(template.Views);
                DataModel = template.DataModelExtensions;
            }
        }
    }
}
