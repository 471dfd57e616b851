/*
 * Describes one column of a result schema by name, data type and a localizable flag, and writes
 * these three values into serialization data through ISerializable.
 */
using System;
using System.Runtime.Serialization;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts.Generic
{
    [Serializable]
    public class JsonDataColumn : ISerializable
    {

        public ColumnType DataType { get; }
        public string ColumnName { get; }
        public bool Localizable { get; }

        /// <summary>
        /// serializable data column. Contains data type and column name
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="dataType"></param>
        /// <param name="localizable"></param>
        public JsonDataColumn(string columnName, ColumnType dataType, bool localizable )
        {
            ColumnName = columnName;
            DataType = dataType;
            Localizable = localizable;
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ColumnName", ColumnName);
            // The type goes out as its enum member name rather than its number, under the key
            // ColumnType, not DataType.
            info.AddValue("ColumnType", DataType.ToString());
            info.AddValue("Localizable", Localizable);
        }
    }
}
