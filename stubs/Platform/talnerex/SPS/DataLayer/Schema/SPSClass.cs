// Stand-in for the application platform: a class of the editable schema.
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema
{
    public class SPSClass : SPSBase
    {
        public SPSClass(ObjectClass objectClass)
        {
            ID = objectClass.ID;
            Name = objectClass.Name;
            DisplayName = objectClass.DisplayName;
            ClassType = objectClass.ClassType;
            foreach (var pair in objectClass.MetaInfo) SPSMetaInfo[pair.Key] = pair.Value?.Value;
            AttributeCollection = objectClass.AttributeTable.Select(a => new SPSAttribute(a, this)).ToList();
        }

        public ObjectClassType ClassType { get; set; }
        public List<SPSAttribute> AttributeCollection { get; }
    }
}
