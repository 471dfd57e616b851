/*
 * Base for generators that turn one configuration project change into schema change scripts and
 * work out which objects that change creates and which it depends on. A subclass receives the
 * change through SetChange; CalcDependencies then empties its Creates and DependsOn lists, runs
 * the subclass's CalcDependenciesInternal, and by default removes dependencies on objects the
 * change creates itself. The protected helpers walk a DataSet for one data definition: Guid IDs
 * become created objects, integer pickup columns become pickup value dependencies, and Guid
 * relation columns become dependencies on the target class. Output is buffered in memory streams
 * that are disposed together with the generator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Xml;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>
    /// SetChange must run before CalcDependencies or any helper below, because they all read and
    /// write _change's Creates and DependsOn lists without a null check.
    /// </summary>
    public abstract class ScriptGeneratorBase<T> : IScriptGeneratorBase, IDisposable where T : ConfigurationProjectChangeBase
    {
        protected readonly IProtectedObjectsChecker ProtectedObjectsChecker;
        protected readonly IDependencyResolver DependencyResolver;
        protected readonly IConfigurationProvider ConfigurationProvider;
        protected readonly ISchemaService SchemaService;
        /// <summary>
        /// Each stream opened by InitNewStream is appended here and never removed, so Dispose can
        /// release every buffer the generator produced, not just the current one.
        /// </summary>
        protected readonly List<Stream> Streams = new List<Stream>();

        /// <summary>
        /// These three point at the most recently created stream and writers; each Init call
        /// replaces them, while the older streams stay reachable through Streams.
        /// </summary>
        protected Stream CurrentStream;
        protected XmlWriter Writer;
        protected StreamWriter StreamWriter;
        protected T _change;

        /// <summary>
        /// The three services are resolved once from the resolver and reused for the generator's
        /// lifetime.
        /// </summary>
        protected ScriptGeneratorBase(IDependencyResolver resolver)
        {
            DependencyResolver = resolver;
            ProtectedObjectsChecker = DependencyResolver.Get<IProtectedObjectsChecker>();
            ConfigurationProvider = DependencyResolver.Get<IConfigurationProvider>();
            SchemaService = DependencyResolver.Get<ISchemaService>();
        }

        public void SetChange(T change)
        {
            _change = change;
        }

        public abstract IEnumerable<SchemaChangeScript> GetScripts();

        /// <summary>
        /// Per-call mutable record that lets CalDependenciesInDataSet add a schema dependency for
        /// an attribute only once, at the first row where its column is non-null.
        /// </summary>
        private class UsedAttrData
        {
            public Guid Id { get; set; }
            public string DbColumnName { get; set; }
            public bool IsUsed { get; set; }
        }

        /// <summary>
        /// Keeps integer attributes on the destination side whose other side has a virtual relation
        /// ID attribute; the other side's object name becomes PickupName, the key later used for
        /// pickup value dependencies.
        /// </summary>
        protected PickupAttributeData[] GetPickupDependentAttributes(IAttribute[] attributes)
        {
            return attributes
                .Where(a => a.AttributeValueType == AttributeType.AttributeInteger && a.AttributeRelationSide == AttributeRelationSide.Destination && a.RelationAttributeOtherSide?.IDForVirtualRelation != null)
                .Select(a => new PickupAttributeData
                {
                    AttributeName = a.Name,
                    PickupName = a.RelationOtherSide.Name,
                    PickupAttributeName = a.RelationAttributeOtherSide.IDForVirtualRelation.Name,
                    PickupAttributeId = a.RelationAttributeOtherSide.IDForVirtualRelation.ID })
                .ToArray();
        }

        protected class PickupAttributeData
        {
            public string AttributeName { get; set; }
            public string PickupName { get; set; }
            public string PickupAttributeName { get; set; }
            public Guid PickupAttributeId { get; set; }
        }

        /// <summary>
        /// Returns an empty list for a null definition. Guid destination attributes not used in a
        /// type attribute map to a column of the main table. Multiple-Guid attributes with creation
        /// side map to the relation's N:M table, using the other side attribute's name as column.
        /// The two cases test different value types, so one attribute never yields two entries.
        /// </summary>
        protected List<RelationAttributeData> GetRelationAttributes(IDataDefinition dd, HashSet<string> multiRelationsList = null, bool allN2MRelations = false)
        {
            List<RelationAttributeData> list = new List<RelationAttributeData>();
            if (dd == null)
            {
                return list;
            }
            foreach (var attr in dd.AttributeTable)
            {
                if (!attr.IsUsedInTypeAttribute && attr.AttributeValueType == AttributeType.AttributeGuid && attr.AttributeRelationSide == AttributeRelationSide.Destination && attr.RelationAttributeOtherSide?.IDForVirtualRelation != null)
                {
                    RelationAttributeData attrToAdd = new RelationAttributeData()
                    {
                        DdName = dd.Name,
                        AttributeName = attr.Name,
                        TableName = dd.MainTableName,
                        FieldName = attr.DbColumnName,
                        TargetClassName = attr.RelationAttributeOtherSide.IDForVirtualRelation.BelongsToSchemaObjectClass.Name
                    };

                    list.Add(attrToAdd);
                }

                // N:M relations are taken either all at once or only when the set holds the key
                // "DdName.AttributeName", for example "Order.Tags" for attribute Tags of
                // definition Order.
                if ((allN2MRelations || (multiRelationsList != null && multiRelationsList.Contains($"{dd.Name}.{attr.Name}")))
                    && (attr.AttributeValueType == AttributeType.AttributeMultipleGuids 
                        && attr.AttributeRelationSide == AttributeRelationSide.MultipleWithCreation 
                        && attr.RelationAttributeOtherSide?.IDForVirtualRelation != null))
                {
                    RelationAttributeData attrToAdd = new RelationAttributeData
                    {
                        DdName = dd.Name,
                        AttributeName = attr.Name,
                        TableName = attr.ImplementedRelation.DBNMTableName,
                        FieldName = attr.RelationAttributeOtherSide.Name,
                        TargetClassName = attr.RelationAttributeOtherSide.IDForVirtualRelation.BelongsToSchemaObjectClass.Name
                    };
                    list.Add(attrToAdd);
                }
            }

            return list;
        }

        protected class RelationAttributeData
        {
            public string DdName { get; set; }
            public string AttributeName { get; set; }
            public Guid AttributeId { get; set; }
            public string TableName { get; set; }
            public string FieldName { get; set; }
            public string TargetClassName { get; set; }
        }

        /// <summary>
        /// Does nothing for a null DataSet or empty name. Main-table handling runs only if the
        /// definition's main table is in the DataSet, but relation tables are still checked
        /// afterwards, so a DataSet holding only an N:M table still yields relation dependencies.
        /// </summary>
        protected void CalDependenciesInDataSet(DataSet ds, string ddName, HashSet<string> multiRelationsHashSet = null, bool allN2MRelations = false, bool addSchemaDependencies = false)
        {
            if (ds == null || string.IsNullOrEmpty(ddName))
            {
                return;
            }
            var dd = SchemaService.GetDataDefinitionByName(ddName);
            if (ds.Tables.Contains(dd.MainTableName))
            {
                if (addSchemaDependencies)
                {
                    // Added before the row loop so the definition is a dependency even when the
                    // main table has no rows.
                    _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(dd.ID));
                }

                var mainTable = ds.Tables[dd.MainTableName];
                AddCreatedFragments(mainTable, dd.Name);
                // Pickup attributes are matched against columns by attribute Name, while
                // usedAttributes below are matched by DbColumnName.
                var pickupAttributes = GetPickupDependentAttributes(dd.AttributeTable.ToArray()).Where(p => mainTable.Columns.Contains(p.AttributeName)).ToArray();
                var usedAttributes = dd.AttributeTable.Where(a => !a.IsVirtual && mainTable.Columns.Contains(a.DbColumnName)).Select(a => new UsedAttrData { Id = a.ID, DbColumnName = a.DbColumnName, IsUsed = false }).ToArray();
                foreach (DataRow row in mainTable.Rows)
                {
                    if (addSchemaDependencies)
                    {
                        _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(dd.ID));
                        // The IsUsed filter is re-evaluated for every row, so once a column is
                        // seen non-null it is skipped afterwards; for example, a column null in
                        // row 1 and set in row 2 gets its dependency at row 2 and is not checked
                        // again.
                        foreach (var attr in usedAttributes.Where(a => !a.IsUsed))
                        {
                            if (row[attr.DbColumnName] != DBNull.Value)
                            {
                                attr.IsUsed = true;
                                _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaAttribute(attr.Id));
                            }
                        }
                    }
                    AddPickupValueDependencies(row, pickupAttributes);
                }
            }
            var relationAttributes = GetRelationAttributes(dd, multiRelationsHashSet, allN2MRelations);

            // Grouping by table lets each relation table be looked up and scanned once for all its
            // relation columns.
            var relationGroups = relationAttributes.GroupBy(r => r.TableName);
            foreach (var tableGroup in relationGroups)
            {
                if (!ds.Tables.Contains(tableGroup.Key))
                {
                    continue;
                }
                var table = ds.Tables[tableGroup.Key];
                AddRelationValueDependencies(table, tableGroup);
            }
        }

        /// <summary>
        /// Only boxed Int32 values count; DBNull and any other type in the column add nothing.
        /// </summary>
        protected void AddPickupValueDependencies(DataRow row, IEnumerable<PickupAttributeData> attributes)
        {
            foreach (var attr in attributes)
            {
                var val = row[attr.AttributeName];
                if (val is Int32 dataValue)
                {
                    _change.DependsOn.Add(ChangeObjectDescriptor.CreateForPickupValue(attr.PickupName, dataValue));
                }
            }
        }

        /// <summary>
        /// Tables without an ID column contribute nothing; each Guid ID is recorded as created
        /// under the given definition name.
        /// </summary>
        protected void AddCreatedFragments(DataTable table, string ddName)
        {
            if (table == null || !table.Columns.Contains("ID"))
            {
                return;
            }

            foreach (DataRow row in table.Rows)
            {
                var val = row["ID"];
                if (val is Guid dataValue)
                {
                    _change.Creates.Add(new ChangeObjectDescriptor(ddName, dataValue));
                }
            }
        }

        protected void AddRelationValueDependencies(DataTable table, IEnumerable<RelationAttributeData> relations)
        {
            if (table == null)
            {
                return;
            }

            // Relations whose column is absent from the table are dropped here, so the row lookups
            // below only touch existing columns.
            var relationsArray = relations.Where(r => r.TableName == table.TableName && table.Columns.Contains(r.FieldName)).ToArray();

            foreach (DataRow row in table.Rows)
            {
                foreach (var relation in relationsArray)
                {
                    var val = row[relation.FieldName];
                    if (val is Guid dataValue)
                    {
                        _change.DependsOn.Add(new ChangeObjectDescriptor(relation.TargetClassName, dataValue));
                    }
                }
            }
        }

        /// <summary>
        /// Default produces no uninstall scripts; subclasses override it when their change needs
        /// them.
        /// </summary>
        public virtual IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            yield break;
        }

        /// <summary>
        /// Default produces no final scripts; subclasses override it when needed.
        /// </summary>
        public virtual IEnumerable<SchemaChangeScript> GetFinalScripts()
        {
            yield break;
        }

        /// <summary>
        /// Clearing first makes each call recompute from scratch rather than append to earlier
        /// results; internal dependencies can only be removed after CalcDependenciesInternal has
        /// filled both lists.
        /// </summary>
        public void CalcDependencies()
        {
            _change.Creates.Clear();
            _change.DependsOn.Clear();
            CalcDependenciesInternal();
            if (RemoveInternalDependencies)
            {
                ClearInternalDependencies();
            }
        }

        /// <summary>
        /// Subclasses return false to keep dependencies on objects the same change creates.
        /// </summary>
        protected virtual bool RemoveInternalDependencies => true;

        protected virtual void ClearInternalDependencies()
        {
            // Alle Objekte die im Creates-Array stehen, müssen aus dem DependsOn-Array entfernt werden.
            var toRemove = _change.DependsOn.Where(_change.Creates.Contains).ToArray();
            // ToArray in the line above takes a snapshot, because removing from DependsOn while
            // lazily enumerating a Where over it would throw; matching relies on the descriptor
            // type's equality through Contains.
            foreach (var item in toRemove)
            {
                _change.DependsOn.Remove(item);
            }
        }

        protected abstract void CalcDependenciesInternal();

        /// <summary>
        /// Every new buffer is a MemoryStream registered in Streams and made current.
        /// </summary>
        protected void InitNewStream()
        {
            CurrentStream = new MemoryStream();
            Streams.Add(CurrentStream);
        }

        /// <summary>
        /// The StreamWriter is built over the new current stream; the XmlWriter from earlier calls
        /// is left untouched.
        /// </summary>
        protected void InitNewStreamWriter() {
            InitNewStream();
            StreamWriter = new StreamWriter(CurrentStream);
        }

        /// <summary>
        /// CloseOutput means disposing Writer also closes CurrentStream; NewLineOnAttributes with
        /// Indent puts each attribute on its own tab-indented line.
        /// </summary>
        protected void InitNewXmlWriter()
        {
            InitNewStream();
            XmlWriterSettings writerSettings = new XmlWriterSettings
            {
                Encoding = Encoding.UTF8,
                CloseOutput = true,
                Indent = true,
                IndentChars = "\t",
                NewLineOnAttributes = true,
            };
            Writer = XmlWriter.Create(CurrentStream, writerSettings);
        }


        /// <summary>
        /// Only the streams are disposed here, not Writer or StreamWriter, so text still buffered
        /// in a writer is not flushed by disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Streams.ForEach(s => s.Dispose());
            }
        }

        /// <summary>
        /// Standard dispose pattern; this class has no finalizer, so SuppressFinalize matters only
        /// for subclasses that add one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
