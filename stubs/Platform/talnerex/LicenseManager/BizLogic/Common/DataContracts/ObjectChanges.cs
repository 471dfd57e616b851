// Stand-in for the application platform: the legacy licence-management engine's changes of an object (its attributes and relations).
using System;
using System.Collections.Generic;
using System.Linq;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class ObjectChanges
    {
        public Guid ObjectID { get; set; }
        public bool IsObjectNew { get; set; }
        /// <summary>The type of the object.</summary>
        public string TypeName { get; set; }
        /// <summary>The names of the classes whose rows were added, changed or removed.</summary>
        public string[] ChangedClasses { get; set; } = new string[0];
        /// <summary>The changed attributes and relations, by class name.</summary>
        public Dictionary<string, ClassChanges> Classes { get; } = new Dictionary<string, ClassChanges>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The changes of every changed row of each class (multi-fragment classes), by class name.</summary>
        public Dictionary<string, List<ClassChanges>> MultiFragments { get; } = new Dictionary<string, List<ClassChanges>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds the links added to and removed from the relation attribute between the old and new sets.</summary>
        public void AddRelationsChanges(string className, string attributeName, IEnumerable<Guid> oldValue, IEnumerable<Guid> newValue)
        {
            List<Guid> oldIds = (oldValue ?? new Guid[0]).ToList(), newIds = (newValue ?? new Guid[0]).ToList();
            if (!Classes.TryGetValue(className, out ClassChanges cls)) Classes[className] = cls = new ClassChanges();
            cls.Relations[attributeName] = new ClassRelationChanges
            {
                AddedRelations = newIds.Except(oldIds).ToList(),
                RemovedRelations = oldIds.Except(newIds).ToList(),
            };
        }
    }
}
