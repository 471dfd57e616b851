/*
 * Turns a flow document's JSON into a DocumentContext, using an empty FlowDocumentModel when the
 * string is null.
 */
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Document.Context;
using Valnonex.DWP.Workflows.Contracts.Extensions;


namespace Valnonex.DWP.Workflows.BizLogic
{
    public class DocumentContextLoader : IDocumentContextLoader
    {
        public DocumentContext Load(string document)
        {
            FlowDocumentModel result = document?.FromFlowJson<FlowDocumentModel>() ??
                                       new FlowDocumentModel();

            // Each action's Position is its index from WithIndex plus one.
            foreach (var (a, i) in result.Actions.WithIndex()) a.Position = i + 1;
            
            return new DocumentContext(result);
        }
    }
}
