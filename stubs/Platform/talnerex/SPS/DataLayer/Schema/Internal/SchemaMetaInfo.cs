// Stand-in for the application platform: one meta information entry of a schema item.
namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>A key and its value; converts to and from its value text.</summary>
    public class SchemaMetaInfo
    {
        public SchemaMetaInfo(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; set; }

        public static implicit operator SchemaMetaInfo(string value) => new SchemaMetaInfo(null, value);

        public static implicit operator string(SchemaMetaInfo info) => info?.Value;

        public override string ToString() => Value;
    }
}
