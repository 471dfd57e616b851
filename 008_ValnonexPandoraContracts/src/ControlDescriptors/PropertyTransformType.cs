/*
 * Three transform modes numbered 0 to 2; Auto is 0 and so the default value.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public enum PropertyTransformType
    {
        Auto = 0,
        Xslt,
        None
    }
}
