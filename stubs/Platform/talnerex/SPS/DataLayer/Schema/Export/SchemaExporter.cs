// Stand-in for the application platform: writes one schema object as an import element (create, update or delete) of a schema script.
using System;
using System.Xml;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema.Export
{
    public abstract class SchemaExporter
    {
        protected XmlWriter Writer { get; set; }

        /// <summary>The element the object is written in.</summary>
        protected virtual string StartElement => "BasicSchemaObject";

        /// <summary>Writes the object in full, to be created (or updated) on import.</summary>
        public void SaveCreationSchema()
        {
            Writer.WriteStartElement(StartElement);
            WriteContent();
            Writer.WriteEndElement();
        }

        /// <summary>Writes the object's changed parts, to be updated on import.</summary>
        public void SaveUpdateSchema()
        {
            Writer.WriteStartElement(StartElement);
            WriteUpdateContent();
            Writer.WriteEndElement();
        }

        /// <summary>Writes the object's identity, to be deleted on import.</summary>
        public void SaveDeletion(Guid? id, string name)
        {
            Writer.WriteStartElement(StartElement);
            WriteIdentifierElements(id ?? Guid.Empty, name);
            Writer.WriteElementString("ActionOnImport", "delete");
            Writer.WriteEndElement();
        }

        protected virtual void WriteContent()
        {
        }

        protected virtual void WriteUpdateContent()
        {
        }

        protected void WriteIdentifierElements(Guid id, string name)
        {
            Writer.WriteElementString("ID", id.ToString());
            Writer.WriteElementString("Name", name ?? string.Empty);
        }

        /// <summary>Writes the object's meta information entry, when it has one.</summary>
        protected void AddMetaInfoElement(object schemaObject, string key)
        {
            var metaInfo = MetaInfoOf(schemaObject);
            if (metaInfo == null || !metaInfo.TryGetValue(key, out string value) || value == null) return;
            Writer.WriteStartElement("Schema-MetaInfo");
            Writer.WriteElementString("Name", key);
            Writer.WriteElementString("Value", value);
            Writer.WriteEndElement();
        }

        /// <summary>Writes the removal of the meta information entry when the object has none (any more).</summary>
        protected void DeleteMetaInfoElementIfNotSet(object schemaObject, string key)
        {
            var metaInfo = MetaInfoOf(schemaObject);
            if (metaInfo != null && metaInfo.TryGetValue(key, out string value) && value != null) return;
            Writer.WriteStartElement("Schema-MetaInfo");
            Writer.WriteElementString("Name", key);
            Writer.WriteElementString("ActionOnImport", "delete");
            Writer.WriteEndElement();
        }

        /// <summary>Writes the object's display name and description (the current culture's).</summary>
        protected void WriteCultureInfo(object schemaObject)
        {
            string displayName, description = null;
            switch (schemaObject)
            {
                case ObjectType t: displayName = t.CurrentCultureDisplayName; t.MetaInfo.TryGetValue("Description", out description); break;
                case ObjectClass c: displayName = c.CurrentCultureDisplayName; c.MetaInfo.TryGetValue("Description", out description); break;
                case ObjectAttribute a: displayName = a.DisplayName; a.MetaInfo.TryGetValue("Description", out description); break;
                case IConfigurationItem ci: displayName = ci.CurrentCultureDisplayName; break;
                case IDataDefinition dd: displayName = dd.CurrentCultureDisplayName; break;
                default: return;
            }
            Writer.WriteStartElement("CultureInfo");
            Writer.WriteAttributeString("Culture", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
            Writer.WriteElementString("DisplayString", displayName ?? string.Empty);
            if (description != null) Writer.WriteElementString("Description", description);
            Writer.WriteEndElement();
        }

        private static SchemaMetaInfoCollection MetaInfoOf(object schemaObject)
        {
            switch (schemaObject)
            {
                case IConfigurationItem ci: return ci.MetaInfo;
                case IDataDefinition dd: return dd.MetaInfo;
                case IAttribute a: return a.MetaInfo;
                case IRelation r: return r.LeftAttribute?.MetaInfo;
                default: return null;
            }
        }
    }
}
