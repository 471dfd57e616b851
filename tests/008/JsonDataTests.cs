/*
 * Tests the JSON conversion of JsonDataSet in both directions, and of JsonDataTable and
 * JsonDataRow. Reading goes through JsonConvert with no schema: ID, IgnoreBehaviours and Context
 * fill properties and every other member becomes a table. Writing starts from a DataSet, a type ID
 * and an ISchemaService. The stub OneTypeSchema resolves only its one configured type, so that
 * type's main and related classes decide which tables are written and how. AddTable gives every
 * table the same three columns, which shows which of them the writer leaves out.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;
using Xunit;

namespace Valnonex.Tests.Part008
{
    public class JsonDataTests
    {
        // answers the two schema questions JsonDataSet asks with one fixed type
        private sealed class OneTypeSchema : SchemaService, ISchemaService
        {
            /// <summary>
            /// Both lookups read this field, so it must be set before JsonDataSet asks anything.
            /// Any other name or ID yields null.
            /// </summary>
            public SchemaObjectInfo Type;

            /// <summary>
            /// These are explicit interface implementations, so they are reached only through an
            /// ISchemaService reference and not through SchemaService's own members.
            /// </summary>
            SchemaObjectInfo ISchemaService.GetType(string typeName) => typeName == Type.Name ? Type : null;

            string ISchemaService.GetTypeNameById(Guid typeId) => typeId == Type.Id ? Type.Name : null;
        }

        [Fact]
        public void Json_object_becomes_a_dataset_with_reserved_members_taken_out()
        {
            var id = Guid.NewGuid();
            var json = "{\"ID\":\"" + id + "\",\"IgnoreBehaviours\":true,\"Context\":{\"a\":1}," +
                       "\"Main\":{\"Name\":\"x\",\"Count\":3}," +
                       "\"Rel\":[{\"A\":null},{\"A\":\"v\",\"B\":2},5]," +
                       "\"Empty\":null}";

            var ds = JsonConvert.DeserializeObject<JsonDataSet>(json);

            Assert.Equal(id, ds.Id);
            Assert.True(ds.IgnoreBehaviours);
            // Context is wrapped: the original object sits under a Context key inside the
            // property.
            Assert.Equal(1, (int)ds.Context["Context"]["a"]);
            // Tables follow the member order of the JSON, and none of the three reserved members
            // becomes a table.
            Assert.Equal(new[] { "Main", "Rel", "Empty" }, ds.DataSet.Tables.Cast<DataTable>().Select(t => t.TableName));

            var main = ds.DataSet.Tables["Main"];
            Assert.Equal("x", main.Rows[0]["Name"]);
            // Newtonsoft reads JSON integers as Int64, so the column is long, not int.
            Assert.Equal(typeof(long), main.Columns["Count"].DataType);

            // the scalar item is dropped; a column null in the first row takes the type of the first value
            var rel = ds.DataSet.Tables["Rel"];
            Assert.Equal(2, rel.Rows.Count);
            Assert.Equal(typeof(string), rel.Columns["A"].DataType);
            // B first appears in the second item, so the first row holds DBNull for it.
            Assert.Equal(DBNull.Value, rel.Rows[0]["B"]);

            Assert.Empty(ds.DataSet.Tables["Empty"].Columns);
        }

        [Fact]
        public void Integer_column_keeps_later_nulls_and_fractions()
        {
            var ds = JsonConvert.DeserializeObject<JsonDataSet>("{\"Rows\":[{\"N\":1},{\"N\":null},{\"N\":2.5}]}");

            var rows = ds.DataSet.Tables["Rows"].Rows;
            Assert.Equal(DBNull.Value, rows[1]["N"]);
            Assert.Equal(2.5, Convert.ToDouble(rows[2]["N"]));
        }

        [Fact]
        public void Dataset_is_written_by_the_type_schema()
        {
            var typeId = Guid.NewGuid();
            var schema = new OneTypeSchema
            {
                Type = new SchemaObjectInfo
                {
                    Id = typeId,
                    Name = "TestType",
                    MainClass = new ObjectClassSchema { InternalName = "Main" },
                    RelatedClasses =
                    {
                        new RelatedClassSchema { InternalName = "Opt", Cardinality = Cardinality.ZeroToOne },
                        new RelatedClassSchema { InternalName = "NoRow", Cardinality = Cardinality.OneToZero },
                        new RelatedClassSchema { InternalName = "Many", Cardinality = Cardinality.OneToMany },
                    }
                }
            };
            var rowId = Guid.NewGuid();
            var set = new DataSet();
            AddTable(set, "Main", new object[] { rowId, "main" });
            AddTable(set, "Opt", new object[] { Guid.NewGuid(), "opt" });
            AddTable(set, "NoRow");
            AddTable(set, "Many", new object[] { Guid.NewGuid(), DBNull.Value });
            // Main-CI matches no class of the type, and the expected property list shows it is not
            // written.
            AddTable(set, "Main-CI", new object[] { Guid.NewGuid(), "ci" });

            var json = JObject.Parse(JsonConvert.SerializeObject(new JsonDataSet(set, typeId, schema)));

            // For a non-simple type the main row is written only as its ID. The related classes
            // follow in schema order.
            Assert.Equal(new[] { "ID", "Opt", "NoRow", "Many" }, json.Properties().Select(p => p.Name));
            Assert.Equal(rowId, (Guid)json["ID"]);
            Assert.Equal("opt", (string)json["Opt"]["Name"]);
            Assert.Null(json["Opt"]["Expression-ObjectID"]);
            // NoRow has no rows, so its member is JSON null.
            Assert.Equal(JTokenType.Null, json["NoRow"].Type);
            Assert.Equal(JTokenType.Null, json["Many"][0]["Name"].Type);

            // The schema object is shared, so setting IsSimpleType changes the next serialization:
            // the main class then appears as its own Main member.
            schema.Type.IsSimpleType = true;
            json = JObject.Parse(JsonConvert.SerializeObject(new JsonDataSet(set, typeId, schema)));
            Assert.Equal("main", (string)json["Main"]["Name"]);
        }

        [Fact]
        public void Table_writes_rows_and_schema_with_column_type_names()
        {
            var set = new DataSet();
            var table = AddTable(set, "T", new object[] { Guid.NewGuid(), "a" });
            var result = new JsonDataTable(JsonDataSet.GetJsonDataRows(table), new[] { new JsonDataColumn("Name", ColumnType.String, true) });

            var json = JObject.Parse(JsonConvert.SerializeObject(result));

            Assert.Equal("a", (string)json["Result"][0]["Name"]);
            Assert.Equal("String", (string)json["Schema"][0]["ColumnType"]);
            Assert.True((bool)json["Schema"][0]["Localizable"]);
            // Assert.Null on the indexer means the member is absent, not present with a null
            // value.
            Assert.Null(json["ResultLocalization"]);

            // Reading a single row builds a table whose columns follow the member order.
            var row = JsonConvert.DeserializeObject<JsonDataRow>("{\"Name\":\"b\",\"Count\":1}");
            Assert.Equal(new[] { "Name", "Count" }, row.Row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("b", row.Row["Name"].ToString());
        }

        /// <summary>
        /// Each row array supplies ID and Name, and a fresh GUID fills Expression-ObjectID. Called
        /// with no rows, as for NoRow, it yields an empty table with the same columns.
        /// </summary>
        private static DataTable AddTable(DataSet set, string name, params object[][] rows)
        {
            var table = set.Tables.Add(name);
            table.Columns.Add("ID", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Expression-ObjectID", typeof(Guid));
            foreach (var row in rows)
            {
                table.Rows.Add(row[0], row[1], Guid.NewGuid());
            }
            return table;
        }
    }
}
