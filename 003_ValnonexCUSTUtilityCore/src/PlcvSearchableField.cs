/*
 * Resolves a free-text name to an object by searching a configurable set of fields. Defaults reads
 * the rows of the PLCVSearchableField object class once, sorted by Order descending, and caches
 * them as field descriptors. Search walks those descriptors in that order and queries each one's
 * class with LIKE conditions on its attribute columns. The first row found becomes a
 * RelatedObjectDescriptor whose object type comes from the descriptor's TypeAsql expression. The
 * obsolete subclass exists only to turn any use of the old name into a compile error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using talnerex.SPS.DataLayer;

namespace Valnonex.CUSTUtility.Core
{
    public class PlcvSearchableField
    {
        public Guid ObjectId;
        public List<string> AttributeNames;
        public string ClassName;
        public double Order;
        public string TypeAsql;

        /// <summary>
        /// Filled by the first Defaults call and reused afterwards; stays null until then.
        /// </summary>
        private static List<PlcvSearchableField> _defaults;

        public override string ToString()
        {
            // Renders the class and its attribute columns, e.g. ClassName "Person" with
            // AttributeNames ["Name","Code"] gives "Person.Name/Code".
            return ClassName + "." + Extensions.Join(AttributeNames, "/", StringSplitOptions.None);
        }

        public static PlcvSearchableField[] Defaults()
        {
            if (_defaults == null)
            {
                var defaults = new List<PlcvSearchableField>();

                talnerex.SPS.DataLayer.Schema.Internal.ObjectClass oClass;
                // If the schema has no PLCVSearchableField class, an empty list is still cached
                // below, so later calls do not query again.
                if (SPSDataEngineSchemaReader.ObjectClasses.TryGetValue("PLCVSearchableField", out (oClass)))
                {
                    string columns = $"AttributeName,ClassName,TypeAsql,Order,[Expression-ObjectID] AS ObjectID";
                    FragmentRequestBase request = new FragmentRequestBase(oClass.Name, ColumnSelectOption.PrimaryKey, columns);

                    // The DESC order puts the highest Order first, and that is the order Search
                    // tries the fields in.
                    request.AddOrderExtension(new [] { "Order", "DESC" });
                    request.AllowDistinct = true;

                    request.Load();

                    var table = request.DataSet.Tables[0];
                    foreach (System.Data.DataRow row in table.Rows)
                    {
                        // AttributeName may hold several columns: "Name;Code" or "Name,Code" both
                        // split into ["Name","Code"], and empty pieces are dropped.
                        PlcvSearchableField field = new PlcvSearchableField
                        {
                            AttributeNames = Strings.Split(row.GetString("AttributeName",
                                                                         null,
                                                                         null), StringSplitOptions.RemoveEmptyEntries, new char[] { ',', ';', '.' }).ToList(),
                            ClassName = row.GetString("ClassName",
                                                      null,
                                                      null),
                            ObjectId = row.GetGuid("ObjectID"),
                            Order = row.GetDouble("Order", 0, null),
                            TypeAsql = row.GetString("TypeAsql",
                                                     null,
                                                     null),
                        };
                        defaults.Add(field);
                    }
                }
                _defaults = defaults;
            }
            // Returns a new array each call, so callers cannot add to or remove from the cached
            // list.
            return _defaults.ToArray();
        }

        public static GenericResult<RelatedObjectDescriptor> Search(string name)
        {
            foreach (var searchField in Defaults())
            {
                try
                {
                    var objectClass = SPSDataEngineSchemaReader.ObjectClasses[searchField.ClassName];
                    // Each attribute becomes one LIKE clause joined by OR, with single quotes
                    // doubled: the name O'Brien gives [Name] LIKE 'O''Brien' OR [Code] LIKE
                    // 'O''Brien'. No wildcards are added.
                    var parameters = string.Join(" OR ", searchField.AttributeNames.Select(a => $"[{a}] LIKE '{name.Replace("'", "''")}'"));

                    var data = FragmentRequestBase.SimpleLoad(objectClass.ID,
                                                              $"[Expression-ObjectID],{searchField.TypeAsql} AS [TypeID]",
                                                              parameters);

                    // Only the first row is used; the method returns inside the loop.
                    foreach (System.Data.DataRow row in data.Rows)
                    {
                        var result = new RelatedObjectDescriptor(SPSDataEngineSchemaReader.ObjectTypes[row.GetGuid("TypeID")],
                                                                 row.GetGuid("Expression-ObjectID"),
                                                                 name)
                        {
                            ClassID = objectClass.ID,
                        };
                        return new GenericResult<RelatedObjectDescriptor>(result, null);
                    }
                }
                catch (Exception ex)
                {
                    // An exception in any field ends the whole search here; later fields are not
                    // tried.
                    return new GenericResult<RelatedObjectDescriptor>(ex, "Loading by search name failed");
                }
            }
            // Reached only when no field returned a row, including when Defaults is empty.
            return new GenericResult<RelatedObjectDescriptor>(false,null,"Loading by search name produced no result.");
        }
    }

    [Obsolete("Please use PlcvSearchableField",true)]
    public class PLCVSchmmaViewerSearchableField : PlcvSearchableField
    {

    }
}
