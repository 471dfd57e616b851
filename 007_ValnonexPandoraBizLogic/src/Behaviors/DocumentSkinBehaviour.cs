using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    /// <summary>
    /// The behavior used for the <see cref="DocumentSkinRecord"/>
    /// </summary>
    public class DocumentSkinBehaviour :
        GenericEntityBehavior<DocumentSkinRecord>
    {
        readonly IDependencyResolver _dependencyResolver;

        public DocumentSkinBehaviour(IDependencyResolver dependencyResolver)
        {
            _dependencyResolver = dependencyResolver;
        }

        /// <summary>
        /// the action is invoked after the item has been saved in DB
        /// it also clears the cache for widgets 
        /// </summary>
        /// <param name="dbRecord">the record saved in DB</param>
        /// <param name="context">the request context</param>
        public override void OnSaved(DocumentSkinRecord dbRecord, BehaviorActionContext context)
        {
            // The base hook runs first, so the default flags below are acted on only after the
            // base has handled the saved record.
            base.OnSaved(dbRecord, context);

            // Set default skin if needed
            bool setDefault = dbRecord.DocumentSkinFragment.Default;
            if (setDefault)
            {
                // Only raising a flag is acted on here; clearing Default leaves the current
                // default skin as it is.
                _dependencyResolver.Get<IDocumentSkinService>().SetDefault(dbRecord.DocumentSkinFragment.Id);
            }

            // Set default PDF skin if needed
            bool setDefaultPDF = dbRecord.DocumentSkinFragment.DefaultPDF;
            if (setDefaultPDF)
            {
                _dependencyResolver.Get<IDocumentSkinService>().SetDefaultPDF(dbRecord.DocumentSkinFragment.Id);
            }

            // Runs on every save, whether or not a flag was set, because any skin change can alter
            // how widgets render.
            _dependencyResolver.Get<IContentWidgetCommonService>()
                .ClearWidgetsCache(ContentWidgetType.DocumentSkin);
        }
    }
}
