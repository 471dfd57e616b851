/*
 * Writes a configuration item's meta info entries into the XmlWriter under a BasicSchemaObjectType
 * element, either as name and value pairs or as name-only deletions. The constructor supplies the
 * item, the entries and the writer. SaveDeletion sets a flag that makes the WriteContent override
 * emit deletions instead of values. The WriteUpdateContent override writes only the identifiers
 * and ActionOnImport=update, with no entries.
 */
using System.Collections.Generic;
using System.Xml;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class ConfigurationItemMetaInfoExporter : talnerex.SPS.DataLayer.Schema.Export.SchemaExporter
    {
       

        protected override string StartElement
        {
            get { return "BasicSchemaObjectType"; }
        }

        protected IConfigurationItem ObjectType;

        protected IDictionary<string, string> MetaInfos;

        /// <summary>
        /// Set only by SaveDeletion; WriteContent reads it to choose between value entries and
        /// deletion entries.
        /// </summary>
        private bool isDeletion;

        public ConfigurationItemMetaInfoExporter(IConfigurationItem objectType, IDictionary<string, string> metaInfos, XmlWriter writer)
            : base()
        {
            ObjectType = objectType;
            MetaInfos = metaInfos;
            Writer = writer;
        }

        internal void SaveUpdateSchema(IConfigurationItem ci)
        {
            // This replaces the constructor's item, so the identifiers come from ci while the
            // entries still come from the constructor's dictionary.
            ObjectType = ci;
            base.SaveUpdateSchema();
        }

        internal void SaveCreateSchema(IConfigurationItem ci)
        {
            base.SaveCreationSchema();
        }

        internal void SaveDeletion()
        {
            isDeletion = true;
            base.SaveCreationSchema();
        }


        protected override void WriteUpdateContent()
        {
            WriteIdentifierElements(ObjectType.ID, ObjectType.Name);
            
            Writer.WriteElementString("ActionOnImport", "update");
        }


        protected override void WriteContent()
        {
            WriteIdentifierElements(ObjectType.ID, ObjectType.Name);
            // IsSchemaObject is written as "0" for every item.
            Writer.WriteElementString("IsSchemaObject", 0.ToString());

            //Can be always update, because of the exists reference in DataDefinition this element is always existing
            Writer.WriteElementString("ActionOnImport", "update");
            // In both branches the item itself is already marked update; only the child entries
            // differ.
            if (isDeletion)
            {
                WriteDeleteMetaInfo();
                return;
            }

            WriteMetaInfo();
               
            
        }

        private void WriteMetaInfo()
        {
            // Writes one Schema-MetaInfo element per entry, in the dictionary's enumeration order;
            // an empty dictionary writes none.
            foreach (KeyValuePair<string, string> metaInfo in MetaInfos)
            {
                Writer.WriteStartElement("Schema-MetaInfo");
                Writer.WriteElementString("Name", metaInfo.Key);
                Writer.WriteElementString("Value", metaInfo.Value);
                Writer.WriteEndElement();
            }

        }

        private void WriteDeleteMetaInfo()
        {
            // Only the name identifies the entry to delete, and the values are not written.
            foreach (KeyValuePair<string, string> metaInfo in MetaInfos)
            {
                Writer.WriteStartElement("Schema-MetaInfo");
                Writer.WriteElementString("Name", metaInfo.Key);
                Writer.WriteElementString("ActionOnImport", "delete");
                Writer.WriteEndElement();
            }
        }
    }
}
