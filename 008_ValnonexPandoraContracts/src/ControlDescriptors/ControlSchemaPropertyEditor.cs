/*
 * Schema editor settings. The constructor fixes Type to Schema and switches multi-picking and
 * binding off, so callers turn those on after construction; Mode keeps its enum default.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlSchemaPropertyEditor : ControlPropertyEditor
    {

        public ControlSchemaPropertyEditor()
        {
            Type = ControlPropertyEditorType.Schema;
            IsMultiPicker = false;
            Bindable = false;
        }

        public ControlPropertySchemaEditorMode Mode { get; set; }

        public bool IsMultiPicker { get; set; }

        public bool Bindable { get; set; }
    }
}
