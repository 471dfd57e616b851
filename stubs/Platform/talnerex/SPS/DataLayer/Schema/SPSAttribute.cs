// Stand-in for the application platform: an attribute of the editable schema.
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema
{
    public class SPSAttribute : SPSBase
    {
        public SPSAttribute(ObjectAttribute attribute, SPSClass owner)
        {
            ID = attribute.ID;
            Name = attribute.Name;
            DisplayName = attribute.Name;
            AttributeValueType = attribute.Type;
            Class = owner;
            AllowNull = attribute.AllowNull;
            AttributeLength = attribute.AttributeLength;
            Precision = attribute.Precision;
            Scale = attribute.Scale;
            IsUsedInTypeAttribute = attribute.IsUsedInTypeAttribute;
            DisplayNameLCID = new SPSLocalizedText(DisplayName);
        }

        public AttributeAllowNull AllowNull { get; set; }
        public int AttributeLength { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public object DefaultValue { get; set; }
        public bool IsUsedInTypeAttribute { get; set; }
        public LanguageDependent LanguageDependent { get; set; }
        /// <summary>The display name by language (LCID); the display name for languages without one.</summary>
        public SPSLocalizedText DisplayNameLCID { get; }

        public AttributeType AttributeValueType { get; set; }
        public SPSClass Class { get; }
    }
}
