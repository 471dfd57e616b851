/*
 * GetSingleRecordData gets only the shared record-data editors, inherited unchanged from the base
 * class.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class GetSingleRecordDataMetadata : GetRecordDataMetadata<GetSingleRecordData>
    {
    }
}
