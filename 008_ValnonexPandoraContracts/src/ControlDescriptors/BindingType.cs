namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    /// <summary>
    /// How a control property is bound to data.
    /// </summary>
    public enum BindingType
    {
        OneWay,
        TwoWay,
        // Members the business logic (part 007) uses.
        Default = 1000,
        ValueAttribute = 1001,
    }
}
