/*
 * Writes the XML update or creation record for one configuration item into a caller-supplied
 * XmlWriter. SaveUpdateSchema and SaveCreateSchema store the item in the inherited ObjectType
 * before handing off to the base exporter, and SaveUpdateSchema also keeps the change list in
 * _subChanges. The WriteUpdateContent override reads both. It writes the identifiers and
 * ActionOnImport, then adds an element or meta info entry only for each setting whose change kind
 * appears in the list. Archive and auto number actions are folded into one ActionOnUpdate value,
 * and class link additions and deletions come last; the schema service turns deleted class names
 * into IDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter
{
    public class ConfigurationItemExporter : talnerex.SPS.DataLayer.Schema.Export.SchemaExporterType
    {
   

        /// <summary>
        /// Copied to an array so that the repeated scans in WriteUpdateContent and
        /// HandleDataDefinitions don't re-enumerate the caller's sequence.
        /// </summary>
        private ConfigurationProjectChangeDetails[] _subChanges;
        /// <summary>
        /// Used only in HandleDataDefinitions, to check for deleted classes by name and look up
        /// their IDs.
        /// </summary>
        private readonly ISchemaService _schemaService;

        /// <summary>
        /// The writer is stored in the inherited Writer property, so every element this exporter
        /// writes goes to the caller's writer.
        /// </summary>
        public ConfigurationItemExporter(XmlWriter writer, ISchemaService schemaService)
            : base()
        {
            _schemaService = schemaService;
            Writer = writer;
        }

        /// <summary>
        /// Both fields must be set before the base call, because the update content is built from
        /// ObjectType and _subChanges; a null subChanges throws ArgumentNullException from ToArray.
        /// </summary>
        internal void SaveUpdateSchema(IConfigurationItem ci, IEnumerable<ConfigurationProjectChangeDetails> subChanges)
        {
            ObjectType = ci;
            _subChanges = subChanges.ToArray();
            base.SaveUpdateSchema();
        }

        /// <summary>
        /// Only ObjectType is set here; _subChanges keeps its current contents.
        /// </summary>
        internal void SaveCreateSchema(IConfigurationItem ci)
        {
            ObjectType = ci;
            base.SaveCreationSchema();
        }

        /// <summary>
        /// Each block below writes only when its change kind is present, so an empty change list
        /// yields just the identifiers and ActionOnImport=update.
        /// </summary>
        protected override void WriteUpdateContent()
        {
            WriteIdentifierElements(ObjectType.ID, ObjectType.Name);

            Writer.WriteElementString("ActionOnImport", "update");

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemProtectionLevel))
            {
                // The enum is written as its numeric value, so a level with underlying value 2
                // writes "2".
                Writer.WriteElementString("ProtectionLevel", ((int) ObjectType.ProtectionLevel).ToString());
            }

            // A display text change and a description change both lead to the same culture info
            // output, which is written once even when both are present.
            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemDisplayTextChanged) || ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemDescriptionChanged))    
            {
                WriteCultureInfo(ObjectType);
            }     

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemDisplayExpressionChanged))
            {
                AddMetaInfoElement(ObjectType, "DisplayExpression");
            }

            // Actions are collected with a leading separator, which is removed when the element is
            // written. Each step appends, so every matching action is kept. For example, an
            // archive change plus an auto number change writes
            // "enableArchiveSchema|enableAutonumber".
            string actionOnUpdate = "";

            // This is the first action checked, so a plain assignment here gives the same result
            // as appending.
            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemArchiveUsageEnabledChanged))
            {
                //Old Enumeration, SchemaService will automatically change it: just enableArchiveSchema and disableArchiveSchema
                actionOnUpdate = "|enableArchiveSchema";
                AddMetaInfoElement(ObjectType, "ArchivingEnabled");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemAutoNumberChanged))
            {
                // A non-null auto number attribute means numbering is on, and its ID, digit count
                // and prefix are written. A null attribute means numbering was turned off, and
                // only the disable action is recorded.
                if (ObjectType.AutoNumberAttribute != null)
                {
                    actionOnUpdate += "|enableAutonumber";
                    Writer.WriteElementString("AutoNumberAttribute", ObjectType.AutoNumberAttribute.ID.ToString());
                    Writer.WriteElementString("AutoNumberDigit", ObjectType.AutoNumberDigits.ToString());
                    Writer.WriteElementString("AutoNumberPrefix", ObjectType.AutoNumberPrefix);
                }
                else
                {
                    actionOnUpdate += "|disableAutonumber";
                }
            }

            // Settings changes are exported only while an attribute is set; with a null attribute
            // this block writes nothing. If this change and the previous one both occur,
            // AutoNumberDigit and AutoNumberPrefix are written twice and the action reads
            // "enableAutonumber|updateAutonumber".
            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemAutoNumberSettingsChanged))
            {
                if (ObjectType.AutoNumberAttribute != null)
                {
                    actionOnUpdate += "|updateAutonumber";
                    Writer.WriteElementString("AutoNumberDigit", ObjectType.AutoNumberDigits.ToString());
                    Writer.WriteElementString("AutoNumberPrefix", ObjectType.AutoNumberPrefix);
                }
            }

            // An empty string means no action was collected. Otherwise Substring(1) drops the
            // leading "|", so "|disableAutonumber" becomes "disableAutonumber".
            if (actionOnUpdate != "")
            {
                Writer.WriteElementString("ActionOnUpdate", actionOnUpdate.Substring(1));
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemArchiveExpressionChanged))
            {
                AddMetaInfoElement(ObjectType, "ArchivingExpression");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectStatesChanged))
            {
                AddMetaInfoElement(ObjectType, "StateGroup");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectStateAttrChanged))
            {
                AddMetaInfoElement(ObjectType, "StateAttributeID");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectIconChanged))
            {
                AddMetaInfoElement(ObjectType, "UUXIcon");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectColorChanged))
            {
                AddMetaInfoElement(ObjectType, "UUXColor");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectUUCChanged))
            {
                AddMetaInfoElement(ObjectType, "UseUserCurrency");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectActionPosChanged))
            {
                AddMetaInfoElement(ObjectType, "AddActionPosition");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectArchiveCleanupEnabledChanged))
            {
                AddMetaInfoElement(ObjectType, "ArchiveCleanupEnabled");
            }

            if (ContainsChangeType(_subChanges, ConfigurationProjectChangeOperationDetails.ConfigurationItemBasicSchemaObjectArchiveCleanupExpressionChanged))
            {
                AddMetaInfoElement(ObjectType, "ArchiveCleanupExpression");
            }

            HandleDataDefinitions();
        }

        /// <summary>
        /// Only changes to the item's class links are read here, and the switch acts on just
        /// ClassAdded and ClassDeleted; any other operation writes nothing.
        /// </summary>
        private void HandleDataDefinitions()
        {
            foreach (
                ConfigurationProjectChangeDetails change in _subChanges.Where(c => c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.BasicSchemaObjectWithClasses))
            {
                switch (change.Operation)
                {
                    case ConfigurationProjectChangeOperation.ClassAdded:
                        // change.Data holds the class name, and the link is matched by its related
                        // data definition's name. If nothing matches, no element is written.
                        IConfigurationItemToDataDefinition classObj = ObjectType.ObjectTypeToClass.FirstOrDefault(t => t.RelatedDataDefinition.Name == change.Data);

                        if (classObj != null)
                        {
                            WriteTypeToClass(classObj);
                        }
                        break;
                    case ConfigurationProjectChangeOperation.ClassDeleted:
                        // A delete is written only when the class still exists, because its ID has
                        // to be looked up by name. The element carries ActionOnImport=delete and
                        // that ID.
                        if (_schemaService.ClassExists(change.Data))
                        {
                            Writer.WriteStartElement("BasicSchemaObjectTypeToClass");
                            Writer.WriteElementString("ActionOnImport", "delete");
                            Writer.WriteElementString("RelatedSchemaObjectClass",
                                                      _schemaService.GetClassByName(change.Data).ID.ToString());
                            Writer.WriteEndElement();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true when any change has the given detail, and false for an empty sequence. Each
        /// call scans the whole sequence again.
        /// </summary>
        private bool ContainsChangeType(IEnumerable<ConfigurationProjectChangeDetails> subChange, ConfigurationProjectChangeOperationDetails detail)
        {
            return subChange.Any(c => c.OperationDetails == detail);
        }
   
    }
}
