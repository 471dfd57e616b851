/*
 * Orders schema compositions so that single-valued ones come first, meaning OneToOne and ManyToOne
 * cardinalities. Within each group, they are ordered by the name of the related data definition.
 */
using System;
using System.Collections.Generic;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data
{
    class SchemaCompositionComparer : IComparer<SchemaComposition>
    {
        public int Compare(SchemaComposition x, SchemaComposition y)
        {
            // Each side maps to -1 for a single-valued cardinality and 1 otherwise. Example: x is
            // OneToOne to "B" and y is OneToMany to "A". That gives -1 and 1, so -1.CompareTo(1)
            // is negative and x sorts first despite its name.
            int isxSingeValue = x.Cardinality.Equals(SchemaCompositionCardinality.OneToOne)
                                || x.Cardinality.Equals(SchemaCompositionCardinality.ManyToOne)
                ? -1
                : 1;
            int isySingeValue = y.Cardinality.Equals(SchemaCompositionCardinality.OneToOne)
                                || y.Cardinality.Equals(SchemaCompositionCardinality.ManyToOne)
                ? -1
                : 1;

            if (isxSingeValue != isySingeValue)
            {
                return isxSingeValue.CompareTo(isySingeValue);
            }
            // Used only when both sides are in the same group. It uses string.CompareTo, a
            // culture-sensitive comparison. Null arguments or a null RelatedDataDefinition throw.
            return x.RelatedDataDefinition.Name.CompareTo(y.RelatedDataDefinition.Name);
        }
    }
}
