/*
 * Enumerates editor kinds for control properties. NA is -1 and the rest count up from String at 0,
 * so ObjectPicker's explicit 12 matches its place and ExpressionFilter jumps to 26.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public enum ControlPropertyEditorType
    {
        NA = -1,
        String = 0,
        Boolean,
        Integer,
        StylePicker,
        Enumeration,
        Localizable,
        Bindable,
        Image,
        Unit,
        ComplexData,
        Schema,
        Text,
        ObjectPicker = 12,
        ExpressionFilter = 26
    }
}
