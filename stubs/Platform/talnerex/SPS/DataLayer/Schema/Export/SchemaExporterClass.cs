// Stand-in for the application platform: writes a class (data definition) with its attributes.
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema.Export
{
    public class SchemaExporterClass : SchemaExporter
    {
        protected IDataDefinition ObjectClass { get; set; }

        protected override string StartElement => "BasicSchemaObjectClass";

        protected override void WriteContent()
        {
            WriteIdentifierElements(ObjectClass.ID, ObjectClass.Name);
            Writer.WriteElementString("ActionOnImport", "create");
            Writer.WriteElementString("ProtectionLevel", ((int)ObjectClass.ProtectionLevel).ToString());
            Writer.WriteElementString("DisableHistory", ObjectClass.DisableHistory ? "1" : "0");
            WriteCultureInfo(ObjectClass);
            foreach (var entry in ObjectClass.MetaInfo)
                AddMetaInfoElement(ObjectClass, entry.Key);
            foreach (var attribute in ObjectClass.AttributeTable)
                if (!attribute.IsRelation) ExportAttribute(attribute);
        }

        /// <summary>Writes one attribute in full, to be created on import.</summary>
        protected void ExportAttribute(IAttribute attribute)
        {
            Writer.WriteStartElement("BasicSchemaAttributeClass");
            WriteIdentifierElements(attribute.ID, attribute.Name);
            Writer.WriteElementString("ActionOnImport", "create");
            Writer.WriteElementString("BelongsToSchemaObjectClass", ObjectClass.ID.ToString());
            Writer.WriteElementString("ValueType", ((int)attribute.AttributeValueType).ToString());
            Writer.WriteElementString("AttributeLength", attribute.AttributeLength.ToString());
            Writer.WriteElementString("Precision", attribute.Precision.ToString());
            Writer.WriteElementString("Scale", attribute.Scale.ToString());
            Writer.WriteElementString("AllowNull", ((int)attribute.AllowNull).ToString());
            Writer.WriteElementString("ProtectionLevel", ((int)attribute.ProtectionLevel).ToString());
            Writer.WriteElementString("DisableHistory", attribute.DisableHistory ? "1" : "0");
            Writer.WriteElementString("LanguageDependent", attribute.LanguageDependent == LanguageDependent.Unsupported ? "0" : "1");
            if (attribute.DefaultValue != null) Writer.WriteElementString("DefaultValue", attribute.DefaultValue.ToString());
            WriteCultureInfo(attribute);
            foreach (var entry in attribute.MetaInfo)
                AddMetaInfoElement(attribute, entry.Key);
            Writer.WriteEndElement();
        }
    }
}
