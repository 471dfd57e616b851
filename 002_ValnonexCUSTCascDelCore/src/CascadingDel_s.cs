/*
 * Defines serializable carriers for objects and fragments gathered into collections, and a list
 * type that tags such a collection with its schema ObjectType. It also defines a plain recursion
 * record and a static case-insensitive table of per-type entries. Each table entry lists fragment
 * class names and, for each class, a set of relation names. FindDefinition looks entries up by
 * type name, or by type ID translated to a name through the schema reader.
 */
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using System;
using System.Collections.Generic;
using Valnonex.CUSTUtility.Core;

namespace Valnonex.CUSTCascDel.Core
{
    [Serializable]
    public class ObjectCollectionBase
    {
        public Guid TypeID;
        public Guid ClassID;
        public Guid ObjectID;
        public Guid FragmentID;
        public string ClassName;
    }

    [Serializable]
    public class ObjectCollectionItem : ObjectCollectionBase
    {
        private bool _isFragment = false;

        public string TypeName;
        public string TypeDisplayName;
        public string ClassDisplayName;
        public string DisplayName;

        public Guid Key
        {
            get
            {
                // Object items are keyed by ObjectID; when that is empty, FragmentID is used as
                // the key instead.
                return (ObjectID != Guid.Empty ? ObjectID : FragmentID);
            }
        }

        public bool IsFragment
        {
            get
            {
                // An item with an empty ObjectID counts as a fragment even if the flag was never
                // set, and setting the flag to false cannot override that.
                return (_isFragment | ObjectID == Guid.Empty);
            }
            set
            {
                _isFragment = value;
            }
        }
        public bool IsMultiFragment;

        internal string Message; //For error messages

        public override string ToString()
        {
            // The part after the colon is DisplayName, or the ObjectID text when DisplayName is
            // null or empty.
            return Strings.Coalesce(TypeDisplayName, TypeName, ClassDisplayName, ClassName, "Unnamed item") + " : " + (string.IsNullOrEmpty(DisplayName) ? ObjectID.ToString() : DisplayName);
        }
    }

    public class ObjectCollectionItemList : List<ObjectCollectionItem>
    {
        public ObjectType Type;

        public ObjectCollectionItemList(ObjectType type = null)
        {
            Type = type;
        }
    }

    public class RecursionItem
    {
        public Guid ObjectID;
        public Guid? FragmentID;
        public string ClassName;
    }

    #region DeletionPrep
    class DeletionPrep
    {
        internal static SortedList<string, DeletionPrep> Preps;
        /// <summary>
        /// Runs once before Preps is first used and fills it with a single entry for
        /// PLSLXamlComponentType; lookups ignore case, so any casing of that name finds the entry.
        /// </summary>
        static DeletionPrep()
        {
            SortedList<string, DeletionPrep> Data = new SortedList<string, DeletionPrep>(StringComparer.OrdinalIgnoreCase);
            Data.Add("PLSLXamlComponentType",
                new DeletionPrep()
                {
                    Fragments = { "PLSLXamlComponentClassVersionResource" },
                    Definitions = {
                        new DeletionPrepDefinition() { ClassName = "PLSLXamlComponentClassBase", RelationNames = new string[] { "CurrentVersion", "ReleasedVersion" } },
                        new DeletionPrepDefinition() { ClassName = "PLSLXamlComponentClassVersion", RelationNames = new string[] { "DependsOnComponents", "Resources", "WorkflowInstances" } },
                    }
                });

            Preps = Data;
        }
        public List<string> Fragments = new List<string>();
        public List<DeletionPrepDefinition> Definitions = new List<DeletionPrepDefinition>();

        public static bool FindDefinition(string typeName, out DeletionPrep definition)
        {
            return Preps.TryGetValue(typeName, out definition);
        }

        public static bool FindDefinition(Guid typeId, out DeletionPrep definition)
        {
            // Translates the ID to a type name first, so the entry is found only if the schema
            // knows the ID under that name.
            return Preps.TryGetValue(SPSDataEngineSchemaReader.TypeGetNameFromID(typeId), out definition);
        }

        internal class DeletionPrepDefinition
        {
            public string ClassName;
            public string[] RelationNames;
        }
    }
    #endregion
}
