using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Describes one class included in a type, together with its cardinality; ToString renders the
    /// cardinality in UML notation.
    /// </summary>
    public class SPSClassInclusion
    {
        public enum Comparison
        {
            Name,
            Cardinality
        }

        public class Comparer : IComparer<SPSClassInclusion>
        {
            public Comparison Comparison { get; }
            public Comparer(Comparison comparison = Comparison.Name)
            {
                Comparison = comparison;
            }

            /// <summary>
            /// Name order ignores case. Cardinality order falls back to name on ties, so equal
            /// cardinalities still sort deterministically. Null arguments are not handled and
            /// throw.
            /// </summary>
            public int Compare(SPSClassInclusion x, SPSClassInclusion y)
            {
                int order = 0;
                switch (Comparison)
                {
                    case Comparison.Name:
                        order = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                        break;
                    case Comparison.Cardinality:
                        order = x.Cardinality.CompareTo(y.Cardinality);
                        if (order == 0)
                            order = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                        break;
                }

                return order;
            }
        }

        /// <summary>
        /// Gets the type of the referenced class.
        /// </summary>
        /// <value>
        /// The type of the referenced.
        /// </value>
        public SPSType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the referenced class.
        /// </summary>
        /// <value>
        /// The class.
        /// </value>
        public SPSClass Class
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the cardinality.
        /// </summary>
        /// <value>
        /// The cardinality.
        /// </value>
        public Cardinality Cardinality
        {
            get;
            private set;
        }

        public SPSClassInclusion(SPSType type, SPSClass cls, Cardinality cardinality)
        {
            Type = type;
            Class = cls;
            Cardinality = cardinality;
        }

        /// <summary>
        /// Marked obsolete as an error so no caller can build an inclusion without its owning type;
        /// Type would stay null here.
        /// </summary>
        [Obsolete("Please use SPSClassInclusion(SPSType, SPSClass, Cardinality) instead.", true)]
        public SPSClassInclusion(SPSClass cls, Cardinality cardinality)
        {
            Class = cls;
            Cardinality = cardinality;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Class.Name + " (" + Cardinality.ToUml() + ")";
        }

        /// <summary>
        /// Returns the name of this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> representing the name of this instance.
        /// </returns>
        public string Name
        {
            get { return Class.Name; }
        }

        /// <summary>
        /// Returns the id of this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="Guid" /> representing the id of this instance.
        /// </returns>
        public Guid Id
        {
            get { return Class.ID; }
        }

        /// <summary>
        /// Return a list with the attributes that belong to this class.
        /// </summary>
        /// <returns>
        /// A <see cref="List{T}" /> object that represent all attributes for this instance.
        /// </returns>
        public List<SPSAttribute> Attributes
        {
            // Copies the attribute collection into a new list on each read; adding or removing
            // items does not change the class.
            get
            {
                var lst = new List<SPSAttribute>();
                foreach (SPSAttribute t in Class.AttributeCollection)
                    lst.Add(t);
                return lst;
            }
        }
    }
}
