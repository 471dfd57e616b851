/*
 * Before a record is saved, walks the related classes of its configuration item. In each fragment,
 * it replaces the text of attributes whose metadata flags ContainsHtml with the output of
 * HtmlSanitizer.
 */
namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using talnerex.SPS.DataLayer.Schema.Internal;
    using Valnonex.Persistence;
    using Valnonex.Persistence.Contracts;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.Utility;

    /// <summary>
    /// A sample behavior to sanitize certain attributes, which contain Html.
    /// </summary>      
    public class GenericHtmlSanitizeBehavior : GenericEntityBehavior<DbRecord>
    {
        public override void OnSaving(DbRecord dbRecord, BehaviorActionContext context)
        {
            base.OnSaving(dbRecord, context);

            foreach (var dataDefinition in ((SPSObject)dbRecord.Adapter.Source).ConfigurationItem.RelatedClasses)
            {
                // Classes used multiple times hold a list of fragments and each one is sanitized;
                // other classes hold a single fragment.
                if (dataDefinition.IsUsedMultipleInAnyType)
                {
                    var multiFragment = dbRecord.Adapter.GetMultiFragment(dataDefinition.Name);
                    foreach (var fragment in multiFragment)
                    {
                        SanitizeHtmlAttributes(fragment, dataDefinition);
                    }
                }
                else
                {
                    // An SPSDataEngineException raised while fetching or sanitizing the single
                    // fragment is swallowed, so that class is skipped and the save goes on.
                    try
                    {
                        var fragment = dbRecord.Adapter.GetFragment(dataDefinition.Name);
                        SanitizeHtmlAttributes(fragment, dataDefinition);
                    }
                    catch (SPSDataEngineException)
                    {
                    }
                }
            }
        }

        private static void SanitizeHtmlAttributes(DbFragment dbFragment, IDataDefinition dataDefinition)
        {
            // Every condition must hold before a value is replaced: the metadata key exists and
            // parses as true, the adapter has a source, the column exists, and its string value is
            // readable and non-empty. Null or empty values are left as they are.
            foreach (var attribute in dataDefinition.AttributeTable)
            {
                if (attribute.MetaInfo.ContainsKey("ContainsHtml") && bool.TryParse(attribute.MetaInfo["ContainsHtml"].Value, out var containsHtml) && containsHtml && dbFragment.Adapter.Source != null && dbFragment.Adapter.ContainsColumn(attribute.Name) && dbFragment.Adapter.TryGetValue(attribute.Name, out string value) && !string.IsNullOrEmpty(value))
                { dbFragment.Adapter.SetValue(attribute.Name, HtmlSanitizer.SanitizeHtml(value)); }
            }
        }
    }
}
