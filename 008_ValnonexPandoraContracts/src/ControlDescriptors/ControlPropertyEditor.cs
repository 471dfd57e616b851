/*
 * Base editor settings. The DefaultValue attributes mark NA and OneWay as defaults for serializers
 * that honour them.
 */
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlPropertyEditor
    {
        [DefaultValue(ControlPropertyEditorType.NA)]
        public ControlPropertyEditorType Type { get; set; }

        [DefaultValue(BindingType.OneWay)]
        public BindingType BindingType { get; set; } = BindingType.OneWay;
    }
}
