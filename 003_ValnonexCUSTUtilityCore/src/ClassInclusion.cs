/*
 * Pairs an ObjectClass with a Cardinality, both fixed at construction because their setters are
 * private. ID, Name and the attribute list are read straight from that class on each access.
 */
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using System.Collections.Generic;
using System;

namespace Valnonex.CUSTUtility.Core
{
    public class ClassInclusion
    {
        public ObjectClass Class
        {
            get;
            private set;
        }

        public Cardinality Cardinality
        {
            get;
            private set;
        }

        public ClassInclusion(ObjectClass cls, Cardinality cardinality)
        {
            Class = cls;
            Cardinality = cardinality;
        }

        public override string ToString()
        {
            return Class.Name + " (" + Cardinality.ToString() + ")";
        }

        public Guid ID
        {
            get { return Class.ID; }
        }
        public string Name
        {
            get { return Class.Name; }
        }

        /// <summary>
        /// Calls AllAttributes on every read, so each access asks the class again rather than
        /// returning a held list.
        /// </summary>
        public List<ObjectAttribute> Attributes
        {
            get
            {
                return Class.AllAttributes();
            }
        }
    }
}
