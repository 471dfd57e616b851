/*
 * Wraps schema metadata (types, classes, attributes) from two schema sources behind one shape, so
 * callers can read ids, names and details without knowing which source backs them. Each wrapper
 * holds a reference for each source and is built with exactly one of them set. Every property
 * reads the internal-schema object when present and otherwise falls back to the SPS object. Type
 * leads to its included classes, and Class leads to its attributes, each wrapped again the same
 * way.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System;
    using System.Linq;
    using talnerex.SPS.DataLayer.Schema;
    using talnerex.SPS.DataLayer.Schema.Internal;

    public class ModelBase
    {

        /// <summary>
        /// Common read-only view shared by the three wrappers, letting callers mix entities from
        /// either schema source.
        /// </summary>
        public interface IModelEntity
        {
            ModelImplementation Implementation { get; }

            Guid Id { get; }

            string Name { get; }

            string DisplayName { get; }
        }

        public enum ModelImplementation
        {
            SpsSchema,
            InternalSchema
        }

        /// <summary>
        /// Only one of the two fields is set, depending on which constructor ran.
        /// </summary>
        public class Type : IModelEntity
        {
            private SPSType _spsType;

            private talnerex.SPS.DataLayer.Schema.Internal.ObjectType _objType;

            public Type(SPSType type)
            {
                _spsType = type;
            }

            public Type(talnerex.SPS.DataLayer.Schema.Internal.ObjectType type)
            {
                _objType = type;
            }

            /// <summary>
            /// The source is decided only by whether the internal object is null, so wrapping a
            /// null ObjectType reports SpsSchema.
            /// </summary>
            public ModelImplementation Implementation => _objType == null ? ModelImplementation.SpsSchema : ModelImplementation.InternalSchema;

            /// <summary>
            /// The wrapped object must be non-null, because the fallback dereferences _spsType when
            /// the internal object is absent.
            /// </summary>
            public Guid Id => _objType?.ID ?? _spsType.ID;

            public string Name => _objType?.Name ?? _spsType.Name;

            public string DisplayName => _objType?.DisplayName ?? _spsType.DisplayName;

            /// <summary>
            /// Builds a new list on every read, pairing each included class, taken across all
            /// cardinalities, with its cardinality and wrapping the class in Class.
            /// </summary>
            public PairList<Class, Cardinality> Classes => new PairList<Class, Cardinality>(_objType?.IncludedClasses(CardinalitySelection.All).Select(a => new Pair<Class, Cardinality>(new Class(a.Class), a.Cardinality)) ?? _spsType.IncludedClasses(CardinalitySelection.All).Select(a => new Pair<Class, Cardinality>(new Class(a.Class), a.Cardinality)));
        }

        public class Class : IModelEntity
        {
            private SPSClass _spsClass;

            private talnerex.SPS.DataLayer.Schema.Internal.ObjectClass _objClass;

            public Class(SPSClass cls)
            {
                _spsClass = cls;
            }

            public Class(talnerex.SPS.DataLayer.Schema.Internal.ObjectClass cls)
            {
                _objClass = cls;
            }

            public ModelImplementation Implementation => _objClass == null ? ModelImplementation.SpsSchema : ModelImplementation.InternalSchema;

            public ObjectClassType ClassType => _objClass?.ClassType ?? _spsClass.ClassType;

            public Guid Id => _objClass?.ID ?? _spsClass.ID;

            public string Name => _objClass?.Name ?? _spsClass.Name;

            public string DisplayName => _objClass?.DisplayName ?? _spsClass.DisplayName;

            /// <summary>
            /// Makes a new array on every read, covering all attributes of the class.
            /// </summary>
            public Attribute[] Attributes => _objClass?.AllAttributes().Select(a => new Attribute(a)).ToArray() ?? _spsClass.AllAttributes().Select(a => new Attribute(a)).ToArray();
        }

        public class Attribute : IModelEntity
        {
            private SPSAttribute _spsAttribute;

            private talnerex.SPS.DataLayer.Schema.Internal.ObjectAttribute _objAttribute;

            public Attribute(SPSAttribute attribute)
            {
                _spsAttribute = attribute;
            }

            public Attribute(talnerex.SPS.DataLayer.Schema.Internal.ObjectAttribute attribute)
            {
                _objAttribute = attribute;
            }

            public ModelImplementation Implementation => _objAttribute == null ? ModelImplementation.SpsSchema : ModelImplementation.InternalSchema;

            public Guid Id => _objAttribute?.ID ?? _spsAttribute.ID;

            public string Name => _objAttribute?.Name ?? _spsAttribute.Name;

            public string DisplayName => _objAttribute?.DisplayName ?? _spsAttribute.DisplayName;

            public AttributeType AttributeType => _objAttribute?.AttributeValueType ?? _spsAttribute.AttributeValueType;

            /// <summary>
            /// True only for AttributeAllowNull.Yes, and any other value gives false.
            /// </summary>
            public bool AllowNull => (_objAttribute?.AllowNull ?? _spsAttribute.AllowNull) == AttributeAllowNull.Yes;

            /// <summary>
            /// An internal attribute's value wins even when it is 0, because the fallback runs only
            /// when the internal object itself is null.
            /// </summary>
            public int Length => _objAttribute?.AttributeLength ?? _spsAttribute.AttributeLength;

            public int Precision => _objAttribute?.Precision ?? _spsAttribute.Precision;

            public int Scale => _objAttribute?.Scale ?? _spsAttribute.Scale;
        }
    }
}
