/*
 * Detects which classification schema the data engine offers and loads its classification entries.
 * LoadCurrentClassification looks up the ExGa object type first and the Mpl type second, records
 * the matching main and reference classes plus the field that carries the context, and caches the
 * outcome in a static. LoadClassifications builds its column list from that cached outcome, reads
 * every row of the main class and returns the rows as entries sorted by name.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;


namespace Valnonex.CUSTUtility.Core
{
    public class ObjectClassificationInfo
    {
        /// <summary>
        /// None means neither schema type was found.
        /// </summary>
        public enum ClassificationInfoKind
        {
            None,
            [Description("Marketplace")] Mpl,
            [Description("Extension-Gallery")] ExGa

        }

        public ObjectType Type;
        public ObjectClass Main;
        public ObjectClass Reference;
        public ClassificationInfoKind Kind = ClassificationInfoKind.None;

        /// <summary>
        /// Field whose DisplayString becomes each entry's Context: "Context" for ExGa, "Kind" for
        /// Mpl; it stays unset while Kind is None.
        /// </summary>
        private string ContextField;

        public class Entry
        {
            public string Name;
            public string Context;
            public Guid ObjectId;

            public Entry()
            {}

            public Entry(string name,string context,Guid objectId)
            {
                Name = name;
                Context = context;
                ObjectId = objectId;
            }
        }
        private static ObjectClassificationInfo _objectClassification;

        public static GenericResult<ObjectClassificationInfo> LoadCurrentClassification()
        {
            // The instance is cached even when neither type exists, so a missing schema is not
            // looked up again on later calls.
            if (_objectClassification == null)
            {
                _objectClassification = new ObjectClassificationInfo();
                // ExGa wins when both types exist; Main or Reference stays null if its class name
                // is not among the object classes.
                if(SPSDataEngineSchemaReader.ObjectTypes.TryGetValue("ExGaClassificationType",out _objectClassification.Type))
                {
                    SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("ExGaClassification",out _objectClassification.Main);
                    SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("ExGaClassificationReference", out _objectClassification.Reference);
                    _objectClassification.Kind = ClassificationInfoKind.ExGa;
                    _objectClassification.ContextField = "Context";
                }
                else if (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue("MplClassificationType", out _objectClassification.Type))
                {
                    SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("MplClassificationClass", out _objectClassification.Main);
                    SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("MplClassificationClassReference", out _objectClassification.Reference);
                    _objectClassification.Kind = ClassificationInfoKind.Mpl;
                    _objectClassification.ContextField = "Kind";
                }
            }

            // Ok is true only when a schema was found, and the message then names the loaded type.
            return new GenericResult<ObjectClassificationInfo>(_objectClassification.Kind != ClassificationInfoKind.None,
                _objectClassification,
                _objectClassification.Kind == ClassificationInfoKind.None
                ? "No classification schema could be loaded."
                : _objectClassification.Type.Name + " was loaded as classification schema.");
        }

        public static GenericResult<Entry[]> LoadClassifications()
        {
            var currentClassification = LoadCurrentClassification();
            if (currentClassification.Ok)
            {
                // The schema-specific field's DisplayString is aliased to Context, so the row
                // mapping below is the same for both schemas.
                var data = FragmentRequestBase.SimpleLoad(currentClassification.Data.Main.ID,
                    "[Expression-ObjectID] AS ObjectID,Name," + currentClassification.Data.ContextField + ".DisplayString AS Context", "");

                // Names are compared ordinally ignoring case, so "alpha" and "Alpha" compare equal
                // and "B" comes before "c".
                var classragments = data.Rows.OfType<DataRow>().Select(row =>
                    new Entry(
                        name: row.GetString("Name"),
                        context: row.GetString("Context"),
                        objectId: row.GetGuid("ObjectID")
                    )).Sorted((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase)).ToArray();

                return new GenericResult<Entry[]>(classragments, null);
            }

            // The failure carries the detection result's Exception along with a fixed message.
            return new GenericResult<Entry[]>(currentClassification.Exception, "Classification was not loaded.");
        }
    }
}
