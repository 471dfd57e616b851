namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    /// <summary>
    /// How a control property is bound to data.
    /// </summary>
    public enum BindingType
    {
        OneWay,
        TwoWay
    }
}
