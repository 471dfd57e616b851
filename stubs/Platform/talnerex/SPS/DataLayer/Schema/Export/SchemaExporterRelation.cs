// Stand-in for the application platform: writes a relation with its two ends.
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema.Export
{
    public class SchemaExporterRelation : SchemaExporter
    {
        protected IRelation ObjectRelation { get; set; }

        protected override string StartElement => "BasicSchemaRelation";

        protected override void WriteContent()
        {
            WriteIdentifierElements(ObjectRelation.ID, ObjectRelation.Name);
            Writer.WriteElementString("ActionOnImport", "create");
            WriteEnd("Left", ObjectRelation.LeftAttribute);
            WriteEnd("Right", ObjectRelation.RightAttribute);
        }

        private void WriteEnd(string side, ObjectAttribute attribute)
        {
            if (attribute == null) return;
            Writer.WriteStartElement("BasicSchemaAttributeClass");
            Writer.WriteAttributeString("Side", side);
            Writer.WriteElementString("ID", attribute.ID.ToString());
            Writer.WriteElementString("Name", attribute.Name);
            Writer.WriteElementString("BelongsToSchemaObjectClass", attribute.BelongsToSchemaObjectClass?.ID.ToString() ?? string.Empty);
            WriteCultureInfo(attribute);
            Writer.WriteEndElement();
        }
    }
}
