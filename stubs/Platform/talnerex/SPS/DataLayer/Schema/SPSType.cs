// Stand-in for the application platform: an object type of the editable schema.
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema
{
    public class SPSType : SPSBase
    {
        public SPSType(ObjectType objectType, IEnumerable<SPSClass> classes)
        {
            ID = objectType.ID;
            Name = objectType.Name;
            DisplayName = objectType.DisplayName;
            foreach (var pair in objectType.MetaInfo) SPSMetaInfo[pair.Key] = pair.Value?.Value;
            var related = new HashSet<System.Guid>(objectType.RelatedClasses.Select(c => c.ID));
            Classes = classes.Where(c => related.Contains(c.ID)).ToList();
            var main = objectType.BaseDataDefinition;
            ClassesManadatory = Classes.Where(c => main != null && c.ID == main.ID).ToList();
            ClassesOptional = Classes.Where(c => (main == null || c.ID != main.ID) && !objectType.RelatedClassesMultiOptional.Any(m => m.ID == c.ID)).ToList();
            ClassesOptionalMulti = Classes.Where(c => objectType.RelatedClassesMultiOptional.Any(m => m.ID == c.ID)).ToList();
            ClassesManadatoryMulti = new List<SPSClass>();
            SimpleTypeBaseClass = main != null && main.ClassType == ObjectClassType.SimpleType ? Classes.FirstOrDefault(c => c.ID == main.ID) : null;
        }

        public List<SPSClass> ClassesManadatory { get; }
        public List<SPSClass> ClassesManadatoryMulti { get; }
        public List<SPSClass> ClassesOptional { get; }
        public List<SPSClass> ClassesOptionalMulti { get; }
        /// <summary>The base class of a simple type, else null.</summary>
        public SPSClass SimpleTypeBaseClass { get; }

        /// <summary>The classes the type is made of.</summary>
        public List<SPSClass> Classes { get; }
    }
}
