/*
 * Text editor that passes its value type service to the common base editor and adds only its own
 * designer name.
 */
using Valnonex.DWP.Workflows.Contracts.Services;

namespace Valnonex.DWP.Workflows.BizLogic.Editors
{
    public class FlowActionPropertyTextEditor : FlowActionPropertyCommonEditor
    {
        public FlowActionPropertyTextEditor(IValueTypeService valueTypeService) : base(valueTypeService)
        {
        }

        /// <summary>
        /// Maps this type to its string editor name.
        /// </summary>
        static FlowActionPropertyTextEditor()
        {
            Names[typeof(FlowActionPropertyTextEditor)] = "wfdesigner-action-editor-string";
        }
    }
}
