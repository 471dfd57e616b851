// Stand-in for the application platform: writes a type (configuration item) with its class links.
using System.Xml;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema.Export
{
    public class SchemaExporterType : SchemaExporter
    {
        protected IConfigurationItem ObjectType { get; set; }

        protected override string StartElement => "BasicSchemaObjectType";

        protected override void WriteContent()
        {
            WriteIdentifierElements(ObjectType.ID, ObjectType.Name);
            Writer.WriteElementString("ActionOnImport", "create");
            Writer.WriteElementString("ProtectionLevel", ((int)ObjectType.ProtectionLevel).ToString());
            WriteCultureInfo(ObjectType);
            foreach (var entry in ObjectType.MetaInfo)
                AddMetaInfoElement(ObjectType, entry.Key);
            if (ObjectType.AutoNumberAttribute != null)
            {
                Writer.WriteElementString("AutoNumberAttribute", ObjectType.AutoNumberAttribute.ID.ToString());
                Writer.WriteElementString("AutoNumberDigit", ObjectType.AutoNumberDigits.ToString());
                Writer.WriteElementString("AutoNumberPrefix", ObjectType.AutoNumberPrefix ?? string.Empty);
            }
            foreach (var link in ObjectType.ObjectTypeToClass)
                WriteTypeToClass(link);
        }

        /// <summary>Writes the type's link to one class, to be created on import.</summary>
        protected void WriteTypeToClass(IConfigurationItemToDataDefinition link)
        {
            Writer.WriteStartElement("BasicSchemaObjectTypeToClass");
            Writer.WriteElementString("ActionOnImport", "create");
            Writer.WriteElementString("RelatedSchemaObjectClass", link.RelatedDataDefinition.ID.ToString());
            Writer.WriteElementString("Name", link.RelatedDataDefinition.Name);
            Writer.WriteElementString("Multiple", link.IsMultiple ? "1" : "0");
            Writer.WriteEndElement();
        }
    }
}
