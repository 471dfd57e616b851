/*
 * Writes the XML for one relation through an XmlWriter, extending SchemaExporterRelation. The
 * create path only sets ObjectRelation before calling the base. The update path also keeps a
 * single change detail, and WriteUpdateContent uses it to decide whether to write the
 * display-expression meta info and the two side attribute elements.
 */
using System.Xml;
using Valnonex.Pandora.Contracts.Extension;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using talnerex.SPS.DataLayer.Schema.Export;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class RelationExporter : SchemaExporterRelation
    {
        /// <summary>
        /// A single change, unlike the array kept by the data definition exporter.
        /// WriteUpdateContent reads its flags, so it must be set by SaveUpdateSchema first.
        /// </summary>
        private ConfigurationProjectChangeDetails _subChange;

        public RelationExporter(XmlWriter writer) => Writer = writer;

        internal void SaveUpdateSchema(IRelation relation, ConfigurationProjectChangeDetails subChange)
        {
            ObjectRelation = relation;
            _subChange = subChange;
            base.SaveUpdateSchema();
        }

        internal void SaveCreateSchema(IRelation relation)
        {
            ObjectRelation = relation;
            base.SaveCreationSchema();
        }

        protected override void WriteUpdateContent()
        {
            WriteIdentifierElements(ObjectRelation.ID, ObjectRelation.Name);
            Writer.WriteElementString("ActionOnImport", "update");
            // Requires the display text or the description flag on the change; a change with
            // neither of them writes just the identifier and action elements.
            if ((_subChange.OperationDetails & (ConfigurationProjectChangeOperationDetails.RelationDisplayTextChanged |
                ConfigurationProjectChangeOperationDetails.RelationDescriptionChanged)) != 0)
            {


                // Both display expressions are first added and then passed to
                // DeleteMetaInfoElementIfNotSet, left before right in each step.
                AddMetaInfoElement(ObjectRelation, "DisplayExpressionLeft");
                AddMetaInfoElement(ObjectRelation, "DisplayExpressionRight");
                DeleteMetaInfoElementIfNotSet(ObjectRelation, "DisplayExpressionLeft");
                DeleteMetaInfoElementIfNotSet(ObjectRelation, "DisplayExpressionRight");

                // The left and right sides are written with the same structure, told apart only by
                // the Side attribute.
                Writer.WriteStartElement("BasicSchemaAttributeClass");
                Writer.WriteAttributeString("Side", "Left");
                Writer.WriteElementString("ID", ObjectRelation.LeftAttribute.ID.ToString());
                Writer.WriteElementString("Name", ObjectRelation.LeftAttribute.Name);
                // Gives the ID of the class that owns this side's attribute.
                Writer.WriteElementString("BelongsToSchemaObjectClass", ObjectRelation.LeftAttribute.BelongsToSchemaObjectClass.ID.ToString());

                WriteCultureInfo(ObjectRelation.LeftAttribute);

                // The left element is closed before the right one opens, so the two are siblings.
                Writer.WriteEndElement();

                Writer.WriteStartElement("BasicSchemaAttributeClass");
                Writer.WriteAttributeString("Side", "Right");
                Writer.WriteElementString("ID", ObjectRelation.RightAttribute.ID.ToString());
                Writer.WriteElementString("Name", ObjectRelation.RightAttribute.Name);
                Writer.WriteElementString("BelongsToSchemaObjectClass", ObjectRelation.RightAttribute.BelongsToSchemaObjectClass.ID.ToString());

                WriteCultureInfo(ObjectRelation.RightAttribute);

                Writer.WriteEndElement();
            }
        }
    }
}
