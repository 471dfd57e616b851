namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// One named property of a layout item.
    /// </summary>
    public class LayoutItemProperty
    {
        public LayoutItemProperty()
        {
        }

        public LayoutItemProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Copies name and value; the value object itself is shared.
        /// </summary>
        public LayoutItemProperty(LayoutItemProperty origin) : this(origin.Name, origin.Value)
        {
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
