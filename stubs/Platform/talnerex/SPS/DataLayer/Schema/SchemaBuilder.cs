// Stand-in for the application platform: the editable schema (classes, types, attributes) of the data engine.
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer.Schema
{
    /// <summary>A copy of the schema the reader holds now, as editable classes and types.</summary>
    public class SchemaBuilder
    {
        public SchemaBuilder()
        {
            var classes = SPSDataEngineSchemaReader.ObjectClasses.Select(c => new SPSClass(c)).ToList();
            Classes = classes;
            Types = SPSDataEngineSchemaReader.ObjectTypes.Select(t => new SPSType(t, classes)).ToList();
        }

        public List<SPSClass> Classes { get; }
        public List<SPSType> Types { get; }
    }
}
