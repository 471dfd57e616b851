/*
 * Writes the XML for one data definition through an XmlWriter, extending SchemaExporterClass.
 * Callers choose SaveCreateSchema or SaveUpdateSchema; the update path stores the sub-changes,
 * which the overridden WriteUpdateContent reads. That method writes class-level elements only for
 * the change kinds present, then HandleAttributes writes one BasicSchemaAttributeClass element per
 * attribute id. Each such element is a delete, a full export for a created attribute, or an update
 * that carries only the changed fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Valnonex.Pandora.Contracts.Extension;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Export;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class DataDefinitionExporter : SchemaExporterClass
    {
        /// <summary>
        /// Set only by SaveUpdateSchema; WriteUpdateContent enumerates it, so it must be assigned
        /// before the update content is written.
        /// </summary>
        private ConfigurationProjectChangeDetails[] _subChanges;

        public DataDefinitionExporter(XmlWriter writer) => Writer = writer;

        internal void SaveUpdateSchema(IDataDefinition dd, IEnumerable<ConfigurationProjectChangeDetails> subChanges)
        {
            // The content writers read ObjectClass, so it must be set before the base call.
            ObjectClass = dd;
            // ToArray takes a snapshot, so the several queries below all run over the same
            // materialized list instead of re-enumerating the caller's sequence.
            _subChanges = subChanges.ToArray();
            base.SaveUpdateSchema();
        }

        internal void SaveCreateSchema(IDataDefinition dd)
        {
            ObjectClass = dd;
            base.SaveCreationSchema();
        }

        protected override void WriteUpdateContent()
        {
            WriteIdentifierElements(ObjectClass.ID, ObjectClass.Name);
            Writer.WriteElementString("ActionOnImport", "update");

            // capture class info
            var classChanges = (from c in _subChanges where c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinition select c).ToArray();

            // Class-level checks use exact equality, so a change whose OperationDetails combines
            // several flags does not match here, unlike the attribute checks.
            if (ContainsChangeType(classChanges, ConfigurationProjectChangeOperationDetails.DataDefinitionProtectionLevelChanged))
            {
                Writer.WriteElementString("ProtectionLevel", ((int)ObjectClass.ProtectionLevel).ToString());
            }

            if (ContainsChangeType(classChanges, ConfigurationProjectChangeOperationDetails.DataDefinitionDisplayTextChanged) ||
                ContainsChangeType(classChanges, ConfigurationProjectChangeOperationDetails.DataDefinitionDescriptionChanged))
            {
                // Either change writes the culture info once; both changes together still produce
                // a single write.
                WriteCultureInfo(ObjectClass);
            }

            if (ContainsChangeType(classChanges, ConfigurationProjectChangeOperationDetails.DataDefinitionMetaInfoChanged))
            {
                AddMetaInfoElement(ObjectClass, "DisplayExpression");
            }

            if (ContainsChangeType(classChanges, ConfigurationProjectChangeOperationDetails.ClonedDataDefinition))
            {
                // DisableHistory is written as "1"/"0", but only when the definition was cloned.
                Writer.WriteElementString("DisableHistory", ObjectClass.DisableHistory ? "1" : "0");
            }

            // Attribute elements follow all class-level elements in the output.
            HandleAttributes();
        }

        private void HandleAttributes()
        {
            // handle attribute changes
            var fragmentChanges = (from c in _subChanges where c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute group c by c.Id into fc select fc).ToArray();

            // Groups are keyed by change Id. The order of precedence is delete, then skip if the
            // id is absent from the table, then create, then update.
            foreach (var attributeGroup in fragmentChanges)
            {
                var attributeId = attributeGroup.Key;

                // deleted
                if (attributeGroup.Any(c => c.Operation == ConfigurationProjectChangeOperation.Delete))
                {
                    Writer.WriteStartElement("BasicSchemaAttributeClass");
                    // The attribute may already be gone from the table, so its name comes from the
                    // Data of the first delete change.
                    var a1 = attributeGroup.First(c => c.Operation == ConfigurationProjectChangeOperation.Delete).Data;
                    WriteIdentifierElements(attributeId, a1);

                    Writer.WriteElementString("ActionOnImport", "delete");

                    Writer.WriteEndElement();
                    // A deleted attribute never also receives create or update output.
                    continue;
                }

                IAttribute attr;
                // Ids that are neither deleted nor present in the attribute table produce no
                // element at all.
                if (!ObjectClass.AttributeTable.Contains(attributeId))
                {
                    continue;
                }
                
                attr = ObjectClass.AttributeTable[attributeId];
                // A create in the group overrides any updates beside it, because the full export
                // already carries the current values.
                if (attributeGroup.Any(c => c.Operation == ConfigurationProjectChangeOperation.Create))
                {
                    ExportAttribute(attr);
                    continue;
                }

                // update only
                Writer.WriteStartElement("BasicSchemaAttributeClass");
                WriteIdentifierElements(attributeId, attr.Name);

                Writer.WriteElementString("ActionOnImport", "update");

                // ProtectionLevel is written on every update, whatever flags are set.
                Writer.WriteElementString("ProtectionLevel", ((int)attr.ProtectionLevel).ToString());
                // Either flag on any change is enough, so each is tested on its own with
                // ContainsChangeTypeFlag.
                if (ContainsChangeTypeFlag(attributeGroup, ConfigurationProjectChangeOperationDetails.AttributeDisplayTextChanged) ||
                    ContainsChangeTypeFlag(attributeGroup, ConfigurationProjectChangeOperationDetails.AttributeDescriptionChanged))
                {
                    WriteCultureInfo(attr);
                }
                
                // Collects "|"-prefixed tokens. For example, an AllowNull change plus a size
                // change on an NVarChar gives "|changeAllowNull|resize", which is written as
                // "changeAllowNull|resize".
                string mode = "";
                if (ContainsChangeTypeFlag(attributeGroup, ConfigurationProjectChangeOperationDetails.AttributeDisableHistoryChanged))
                {
                    Writer.WriteElementString("DisableHistory", attr.DisableHistory ? "1" : "0");
                }

                if (ContainsChangeTypeFlag(attributeGroup, ConfigurationProjectChangeOperationDetails.AttributeAllowNullChanged))
                {
                    mode += "|changeAllowNull";
                    Writer.WriteElementString("AllowNull", ((int)attr.AllowNull).ToString());
                }
                if (ContainsChangeTypeFlag(attributeGroup,ConfigurationProjectChangeOperationDetails.AttributeDefaultValueChanged))
                {
                    // A null default writes no DefaultValue element, only the removeDefaultValue
                    // token; a non-null default writes its value and adds no token.
                    if (attr.DefaultValue == null)
                    {
                        mode += "|removeDefaultValue";
                    }
                    else
                    {
                        Writer.WriteElementString("DefaultValue", attr.DefaultValue.ToString());
                    }
                }
                if (ContainsChangeTypeFlag(attributeGroup,ConfigurationProjectChangeOperationDetails.AttributeSizeChanged))
                {
                    // A size change on any type other than Decimal, NVarChar or VarBinary writes
                    // nothing and adds no token.
                    switch (attr.AttributeValueType)
                    {
                        case AttributeType.Decimal:
                            mode += "|resizeDecimal";
                            Writer.WriteElementString("NewAttributeScale", attr.Scale.ToString());
                            Writer.WriteElementString("NewAttributePrecision", attr.Precision.ToString());
                            break;
                        case AttributeType.NVarChar:
                        case AttributeType.VarBinary:

                            mode += "|resize";
                            Writer.WriteElementString("NewAttributeLength", attr.AttributeLength.ToString());
                            break;
                    }
                }
                if (ContainsChangeTypeFlag(attributeGroup,ConfigurationProjectChangeOperationDetails.AttributeLanguageDependentChanged))
                {
                    mode += "|languageDependent";
                    // Unsupported maps to "0"; every other LanguageDependent value maps to "1".
                    Writer.WriteElementString("LanguageDependent", attr.LanguageDependent == LanguageDependent.Unsupported ? "0" : "1");
                }

                // ActionOnUpdate is omitted when no token was added; Substring(1) drops the
                // leading pipe.
                if (mode != "")
                {
                    Writer.WriteElementString("ActionOnUpdate", mode.Substring(1));
                }

                if (ContainsChangeTypeFlag(attributeGroup, ConfigurationProjectChangeOperationDetails.AttributeMetainfoChanged))
                {
                    AddMetaInfoElement(attr, "ContainsHtml");
                }

                Writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Exact match on the whole OperationDetails value.
        /// </summary>
        private static bool ContainsChangeType(IEnumerable<ConfigurationProjectChangeDetails> subChange, ConfigurationProjectChangeOperationDetails detail) =>
            subChange.Any(c => c.OperationDetails == detail);

        /// <summary>
        /// True when every bit of detail is set on some change; for example, a change with
        /// DisplayText|AllowNull matches a test for either flag.
        /// </summary>
        private static bool ContainsChangeTypeFlag(IEnumerable<ConfigurationProjectChangeDetails> subChange, ConfigurationProjectChangeOperationDetails detail) =>
            subChange.Any(c => (c.OperationDetails & detail) == detail);
    }
}
