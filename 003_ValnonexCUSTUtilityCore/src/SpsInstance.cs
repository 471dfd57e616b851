/*
 * Describes objects from the SPS data layer and how they relate through fragments and attributes.
 * SpsInstance wraps one SPSObject and looks up its ObjectType from the schema reader. Its nested
 * classes form a display tree: a class holds fragments, a fragment holds relations, and a relation
 * holds values. SpsInstance is obsolete with error set, so code cannot reference it.
 * FragmentOccurrence is a plain record of a relating side and a target side, each named by type,
 * class, attribute and value.
 */
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.Config;
using System;
using System.Collections.Generic;
using System.Data;

namespace Valnonex.CUSTUtility.Core
{
    [Obsolete("Unused class.", true)]
    public class SpsInstance
    {
        public string DisplayName;
        public string DisplayExpression;

        private ObjectType _objectType;
        private SPSObject _spsObject;

        /// <summary>
        /// Rejects a null or empty object with ArgumentException. The type lookup runs here only
        /// when resolveImmediately is true; otherwise Resolve must be called before _objectType is
        /// used.
        /// </summary>
        public SpsInstance(SPSObject spsObject, bool resolveImmediately = false)
        {
            if (spsObject == null || spsObject.IsEmpty)
                throw new ArgumentException("The passed spsObject is null or rempty.");

            _spsObject = spsObject;

            if (resolveImmediately)
                Resolve();
        }

        public void Resolve()
        {
            // The schema's object type table is indexed by the wrapped object's TypeID.
            _objectType = SPSDataEngineSchemaReader.ObjectTypes[_spsObject.TypeID];
        }

        /// <summary>
        /// Passes the schema class and its cardinality to ClassInclusion and adds display text plus
        /// the fragments found for that class.
        /// </summary>
        public class ClassInfo : ClassInclusion
        {
            public string DisplayExpression;

            public List<FragmentInfo> Fragments = new List<FragmentInfo>();

            public ClassInfo(ObjectClass cls, Cardinality cardinality) : base(cls, cardinality)
            {
            }
        }

        public class FragmentInfo
        {
            public string DisplayName;
            public DataRow Data;

            public List<RelationInfo> Relations = new List<RelationInfo>();
        }

        /// <summary>
        /// Names the class and attribute a relation points to. Each entry in Values identifies one
        /// target fragment by id, together with its display name.
        /// </summary>
        public class RelationInfo
        {
            public string DisplayExpression;
            public ObjectClass TargetClass;
            public ObjectAttribute TargetAttribute;

            public List<RelationValue> Values = new List<RelationValue>();
        }

        public class RelationValue
        {
            public Guid FragmentId;
            public string DisplayName;
        }
    }

    public class SpsOccurrence
    {
        public SPSObject RelatingObject { get; private set; }
        public SPSObject TargetObject { get; private set; }
        public DataRow RelatingFragment { get; private set; }
        public DataRow TargetFragment { get; private set; }
        public string RelatingFragmentName { get; private set; }
        public string RelatingFragmentId { get; private set; }
        public string RelatingAttributeName { get; private set; }

        public SpsOccurrence(SPSObject relatingObject, string fragmentName, string attributeName, Guid? framentId = null)
        {
            RelatingObject = relatingObject;

            var relationClass = SPSDataEngineSchemaReader.ObjectClasses[fragmentName];
            var relationAttr = relationClass.AttributeTable[attributeName];
        }
    }

    /// <summary>
    /// All eight fields are plain strings, set by the caller, that pair a relating type, class,
    /// attribute and value with the matching target ones.
    /// </summary>
    public class FragmentOccurrence
    {
        public string RelatingTypeName;
        public string RelatingClassName;
        public string RelatingAttributeName;
        public string RelatingAttributeValue;

        public string TargetTypeName;
        public string TargetClassName;
        public string TargetAttributeName;
        public string TargetAttributeValue;
    }
}
