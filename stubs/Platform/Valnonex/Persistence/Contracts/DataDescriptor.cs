// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Describes which classes and attributes of an object are read: a tree of named nodes (class, attribute, relation path).</summary>
    public class DataDescriptor
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public DataDescriptor()
        {
        }

        public DataDescriptor(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>The nodes below this one (null for a leaf).</summary>
        public DataDescriptor[] Children { get; set; }

        /// <summary>Also read the localized values.</summary>
        public bool LoadLocalization { get; set; }

        /// <summary>The node is a relation to several objects.</summary>
        public bool IsMultiRelation { get; set; }

        /// <summary>The relation is stored in its own table (n:m).</summary>
        public bool IsMtoN { get; set; }

        /// <summary>Also read the number of related objects.</summary>
        public bool AddMultiRelationCount { get; set; }

        /// <summary>The node is computed by <see cref="ExtraPropertyExpression"/> rather than read.</summary>
        public bool IsExtraProperty { get; set; }

        public string ExtraPropertyExpression { get; set; }

        /// <summary>The relation an extra property is read through.</summary>
        public string ReferencePath { get; set; }

        public IReadOnlyDictionary<string, object> Parameters => _parameters;

        public void SetParameter(string name, object value) => _parameters[name] = value;

        public object GetParameter(string name) => _parameters.TryGetValue(name, out var value) ? value : null;

        public void AddChild(DataDescriptor child) => Children = (Children ?? new DataDescriptor[0]).Concat(new[] { child }).ToArray();

        public override string ToString() => Children == null ? Name : Name + "(" + string.Join(",", Children.Select(c => c.ToString())) + ")";
    }
}
