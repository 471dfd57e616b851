/*
 * Describes layout changes that an exporter turns into scripts. Each subclass carries the data for
 * one kind of change and reports which SchemaScriptType its script belongs to. Fragment creation
 * and merge carry a DataSet with entity class names, a single-fragment write carries one
 * fragment's attribute values, and deletions carry objects or fragments. LayoutChangeDataList
 * groups several changes under one script type that callers may set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;

using Valnonex.Pandora.Contracts.Entity;
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    public abstract class LayoutChangeData
    {
        public string ScriptName { get; set; }

        /// <summary>
        /// Most subclasses return a fixed value; the insert-or-update fragment derives it from
        /// Operation, and the list uses whatever SetScriptType stored.
        /// </summary>
        public abstract SchemaScriptType ScriptType { get; }
    }

    public class LayoutChangeDataCreateFragments : LayoutChangeData
    {
        public override SchemaScriptType ScriptType => SchemaScriptType.Data;

        public DataSet ExportData { get; set; }

        public string[] EntityClasses { get; set; }
    }

    public class LayoutChangeDataMergeFragments : LayoutChangeData
    {
        public override SchemaScriptType ScriptType => SchemaScriptType.MergeData;

        public DataSet ExportData { get; set; }

        public string[] EntityClasses { get; set; }
    }

    public class LayoutChangeDataInsertOrUpdateFragment : LayoutChangeData
    {
        public enum OperationType
        {
            Update,
            InsertOrUpdate,
            Insert
        }

        public override SchemaScriptType ScriptType
        {
            get
            {
                // Insert maps to Post, InsertOrUpdate to MergeData and Update to Update; the
                // default branch is reached only by an enum value outside the three named ones.
                switch (Operation)
                {
                    case OperationType.Insert:
                        return SchemaScriptType.Post;
                    case OperationType.InsertOrUpdate:
                        return SchemaScriptType.MergeData;
                    case OperationType.Update:
                        return SchemaScriptType.Update;
                    default:
                        return SchemaScriptType.Post;
                }
            }
        }

        /// <summary>
        /// Starts as Update, so ScriptType reports Update until Operation is assigned.
        /// </summary>
        public OperationType Operation { get; set; }  = OperationType.Update;
        public string EntityClass { get; set; }
        public Guid FragmnetId { get; set; }
        public Dictionary<string, object> AttributesToValues { get; set; }
    }

    public class LayoutChangeDataDeleteObjects : LayoutChangeData
    {
        public override SchemaScriptType ScriptType => SchemaScriptType.Delete;

        public EntityObject[] ObjectsToDelete;
    }

    public class LayoutChangeDataDeleteFragments : LayoutChangeData
    {
        /// <summary>
        /// Fragment deletion is reported as Post, not Delete, the type used by
        /// LayoutChangeDataDeleteObjects.
        /// </summary>
        public override SchemaScriptType ScriptType => SchemaScriptType.Post;

        public EntityFragment[] FragmentToDelete { get; set; }
    }

    public class LayoutChangeDataList : LayoutChangeData
    {
        private SchemaScriptType? _type;

        /// <summary>
        /// Falls back to Post until SetScriptType is called; the nested Changes keep their own
        /// ScriptType values regardless.
        /// </summary>
        public override SchemaScriptType ScriptType => _type ?? SchemaScriptType.Post;

        public void SetScriptType(SchemaScriptType type)
        {
            _type = type;
        }

        /// <summary>
        /// Public field created empty, so callers can add to it without first assigning a list.
        /// </summary>
        public List<LayoutChangeData> Changes = new List<LayoutChangeData>();
    }
}
