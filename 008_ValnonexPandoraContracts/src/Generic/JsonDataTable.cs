/*
 * Holds a query result for serialization: either an array of rows, optionally with localization
 * rows, or a single row, plus its column schema. GetObjectData writes only the parts that are not
 * null. Result carries whichever of the row array or the single row was given, and Schema is
 * written even when null.
 */
using System;
using System.Runtime.Serialization;


namespace Valnonex.Pandora.Contracts.Generic
{
    [Serializable]
    public class JsonDataTable : ISerializable
    {

        public JsonDataRow[] ResultRows { get; }
        public JsonDataRow[] ResultLocalizationRows { get; }

        public JsonDataRow ResultRow { get; }
        public JsonDataColumn[] SchemaInfo { get; }

        public JsonDataTable(JsonDataRow[] resultRows, JsonDataColumn[] schemaInfo)
        {
            ResultRows = resultRows;
            SchemaInfo = schemaInfo;
        }

        public JsonDataTable(JsonDataRow[] resultRows, JsonDataRow[] resultLocalizationRows, JsonDataColumn[] schemaInfo)
        {
            ResultRows = resultRows;
            ResultLocalizationRows = resultLocalizationRows;
            SchemaInfo = schemaInfo;
        }

        public JsonDataTable(JsonDataRow resultRow, JsonDataColumn[] schemaInfo)
        {
            ResultRow = resultRow;
            SchemaInfo = schemaInfo;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            if (ResultRows != null)
            {
                info.AddValue("Result", ResultRows);
            }
            if (ResultLocalizationRows != null)
            {
                info.AddValue("ResultLocalization", ResultLocalizationRows);
            }
            // Each constructor sets only one of ResultRows and ResultRow, so Result is added only
            // once for objects built through them.
            if (ResultRow != null)
            {
                info.AddValue("Result", ResultRow);
            }
            info.AddValue("Schema", SchemaInfo);
        }
    }
}
