/*
 * Reads the JSON service contracts of an OperationDescriptor, meaning the contract descriptor plus
 * a map of used types, each holding a "Descriptor" object of fields. The chain is: pick a readable
 * operation, resolve the main data type name for the response or request side, fetch that type's
 * field descriptor, and turn its fields into data-query columns. Column metadata for a dotted
 * field path is found by walking used types one segment at a time. Nearly every step returns null,
 * an empty array or an Unknown column on missing data rather than throwing.
 */
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.ExternalItem;
using Valnonex.Services.Description.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.Help
{
    internal static class ServiceUtils
    {
        /// <summary>
        /// An explicit operation id wins if it matches. Otherwise the operation with Read among its
        /// SupportedOperation flags and the highest SupportedOperation value is taken. A null
        /// serviceInfo yields null.
        /// </summary>
        public static OperationDescriptor GetListOperation(this ServiceInfo serviceInfo, Guid? operationId)
        {
            var operation =
                (operationId.HasValue ? serviceInfo?.Operations.FirstOrDefault((o => o.Id == operationId.Value)) : null)
                ?? serviceInfo?.Operations.Where(w => (w.SupportedOperation & OperationType.Read) > 0).OrderByDescending(o => o.SupportedOperation).FirstOrDefault();

            return operation;
        }

        /// <summary>
        /// Response fields become non-editable Default columns. Request fields follow as Edit
        /// columns, so a name present on both sides appears twice.
        /// </summary>
        public static IEnumerable<DataQueryColumn> ToDataQueryColumn(this OperationDescriptor operation, string arrayFieldName)
        {
            var descriptor = operation != null ? operation.GetMainObject(arrayFieldName) : null;
            var requestDescriptor = operation != null ? operation.GetRequestMainObject(arrayFieldName) : null;
            var columns = new List<DataQueryColumn>();
            if (descriptor != null)
            {
                foreach (var e in descriptor)
                {
                    // A missing or unrecognised Type is not an error; the column falls back to
                    // String.
                    if (!Enum.TryParse(e.Value["Type"]?.ToString(), true, out ColumnType type))
                    {
                        type = ColumnType.String;
                    }

                    columns.Add(new DataQueryReferenceColumn()
                    {
                        DisplayType = DataQueryColumnDisplayType.Default,
                        SearchDisplayType = DataQueryColumnSearchDisplayType.Default,
                        Name = e.Key,
                        Expression = e.Key,
                        ValueType = type,
                        ReferenceTo = e.Value["ReferenceTo"]?.ToString()
                    });
                }
            }

            if (requestDescriptor != null)
            {
                foreach (var e in requestDescriptor)
                {
                    var isArray = false;
                    var type = e.Value["Type"];

                    // A request field typed as a JSON array, e.g. Type ["X"], is flagged IsArray
                    // and parsed from its first element "X".
                    if (type?.Type == JTokenType.Array)
                    {
                        isArray = true;
                        type = (type as JArray)![0];
                    }

                    if (!Enum.TryParse(type?.ToString(), true, out ColumnType colType))
                    {
                        colType = ColumnType.String;
                    }

                    columns.Add(new DataQueryReferenceColumn()
                    {
                        DisplayType = DataQueryColumnDisplayType.Edit,
                        SearchDisplayType = DataQueryColumnSearchDisplayType.Default,
                        Name = e.Key,
                        Expression = e.Key,
                        ValueType = colType,
                        ReferenceTo = e.Value["ReferenceTo"]?.ToString(),
                        IsArray = isArray
                    });
                }
            }

            return columns;
        }

        /// <summary>
        /// Returns null unless typeName is non-empty and present in the response used types, or if
        /// its entry has no "Descriptor" object.
        /// </summary>
        public static JObject GetObjectDescriptor(this OperationDescriptor operation, string typeName)
        {
            return operation.ContainsType(typeName) ? operation.GetUsedTypes()[typeName]?["Descriptor"] as JObject : null;
        }

        /// <summary>
        /// Request-side twin of GetObjectDescriptor, reading the request contract's used types.
        /// </summary>
        public static JObject GetRequestObjectDescriptor(this OperationDescriptor operation, string typeName)
        {
            return operation.ContainsRequestType(typeName) ? operation.GetRequestUsedTypes()[typeName]?["Descriptor"] as JObject : null;
        }

        /// <summary>
        /// Combines name resolution with descriptor lookup, so a null result can mean no operation,
        /// no resolvable name, or no descriptor for that name.
        /// </summary>
        public static JObject GetMainObject(this OperationDescriptor operation, string arrayFieldName = null)
        {
            return operation != null ? operation.GetObjectDescriptor(operation.GetMainObjectName(arrayFieldName)) : null;
        }

        public static JObject GetRequestMainObject(this OperationDescriptor operation, string arrayFieldName = null)
        {
            return operation != null ? operation.GetRequestObjectDescriptor(operation.GetRequestMainObjectName(arrayFieldName)) : null;
        }

        public static JToken GetContractDescriptorParam(this OperationDescriptor operation, string param)
        {
            return operation.GetContractDescriptor()?[param];
        }

        public static JToken GetContractDescriptor(this OperationDescriptor operation)
        {
            return operation?.ResponseContract?.ContractDescriptor;
        }

        public static JToken GetRequestContractDescriptor(this OperationDescriptor operation)
        {
            return operation?.RequestContract?.ContractDescriptor;
        }

        public static Dictionary<string, JToken> GetUsedTypes(this OperationDescriptor operation)
        {
            return operation?.ResponseContract?.UsedTypes;
        }

        public static Dictionary<string, JToken> GetRequestUsedTypes(this OperationDescriptor operation)
        {
            return operation?.RequestContract?.UsedTypes;
        }

        /// <summary>
        /// True only for a non-empty name that is a key of the response used types; a missing
        /// contract gives false.
        /// </summary>
        public static bool ContainsType(this OperationDescriptor operation, string typeName)
        {
            return !string.IsNullOrEmpty(typeName) && operation.GetUsedTypes()?.ContainsKey(typeName) == true;
        }

        public static bool ContainsRequestType(this OperationDescriptor operation, string typeName)
        {
            return !string.IsNullOrEmpty(typeName) && operation.GetRequestUsedTypes()?.ContainsKey(typeName) == true;
        }

        /// <summary>
        /// Example: contract {Type:"Order", PathToData:"Items"} and Order's descriptor field Items
        /// with Type ["OrderItem"] give "OrderItem". PathToData overrides arrayFieldName. With no
        /// path at all, "Order" itself is returned.
        /// </summary>
        public static string GetMainObjectName(this OperationDescriptor operation, string arrayFieldName)
        {
            var mainTypeToken = operation.GetContractDescriptorParam("Type");
            var path = operation.GetContractDescriptorParam("PathToData")?.ToString() ?? arrayFieldName;

            if (!string.IsNullOrEmpty(path))
            {
                mainTypeToken =
                    operation.GetObjectDescriptor(mainTypeToken?.ToString())//Get main type object descriptor
                    ?[path]//Get array type descriptor
                    ?["Type"];// Get type of array
            }

            // A single-element array type like ["OrderItem"] yields its first element; a plain
            // string type is returned as is.
            var array = mainTypeToken as JArray;
            return array?[0].ToString() ?? mainTypeToken?.ToString();
        }

        /// <summary>
        /// The path is the contract's own Type, falling back to arrayFieldName. The lookup itself
        /// always uses the contract's Type, so arrayFieldName only decides whether the branch runs.
        /// </summary>
        public static string GetRequestMainObjectName(this OperationDescriptor operation, string arrayFieldName)
        {
            var mainTypeToken = operation.GetRequestContractDescriptor()?["Type"];
            var path = mainTypeToken?.ToString() ?? arrayFieldName;

            // A contract typed "RequestContract" keeps that name without the lookup.
            if (!string.IsNullOrEmpty(path) && mainTypeToken?.ToString() != "RequestContract")
            {
                // This lookup reads the request used types.
                mainTypeToken =
                    operation.GetRequestObjectDescriptor(mainTypeToken?.ToString())//Get main type object descriptor
                    ?["Type"];// Get type of array
            }

            var array = mainTypeToken as JArray;
            return array?[0].ToString() ?? mainTypeToken?.ToString();
        }

        /// <summary>
        /// Returns the "Paths" array from the descriptor of the first segment of path within type,
        /// or an empty array when anything along the way is missing.
        /// </summary>
        public static string[] GetTargetAttributePaths(this OperationDescriptor operation, string? type, string? path)
        {
            return GetTargetAttributePaths(operation?.ResponseContract.UsedTypes, type, path);
        }

        private static string[] GetTargetAttributePaths(IReadOnlyDictionary<string, JToken>? usedTypes, string? type, string? path)
        {
            var emptyArray = Array.Empty<string>();
            if (usedTypes == null || string.IsNullOrEmpty(path))
            {
                return emptyArray;
            }

            if (!usedTypes.ContainsKey(type))
            {
                return emptyArray;
            }

            // Only the first dotted segment is used; "A.B" looks up field A alone.
            var paths = path.Split('.');
            var descriptor = usedTypes[type]?["Descriptor"]?[paths[0]];

            var descriptorPaths = descriptor?["Paths"];

            if (descriptorPaths is JArray descriptorPathsArray)
            {
                return descriptorPathsArray.ToObject<string[]>();
            }

            return emptyArray;
        }

        public static Column GetType(this OperationDescriptor operation, string type, string path)
        {
            return GetType(operation?.ResponseContract.UsedTypes, type!, path);
        }

        public static Column GetRequestType(this OperationDescriptor operation, string type, string path)
        {
            return GetType(operation?.RequestContract.UsedTypes, type!, path);
        }

        /// <summary>
        /// Resolves a dotted path recursively. Example: type "Order", path "Customer.Name" reads
        /// Order's Customer field, whose Type "Customer" becomes the next type. Then
        /// GetType("Customer", "Name") reads Name's Type and, if it parses as a ColumnType, returns
        /// that column.
        /// </summary>
        public static Column GetType(Dictionary<string, JToken>? usedTypes, string? type, string? path)
        {
            // Unknown is the single failure result for no types, an empty path, an unlisted type
            // or a field without Type.
            var unknownType = new Column(ColumnType.Unknown, "", "", false);

            if (usedTypes == null || string.IsNullOrEmpty(path))
            {
                return unknownType;
            }

            if (!usedTypes.ContainsKey(type))
            {
                return unknownType;
            }

            var paths = path.Split('.');
            var descriptor = usedTypes[type]?["Descriptor"]?[paths[0]];
            var descriptorType = descriptor?["Type"];

            var isArray = false;
            string? isType;
            if (descriptorType is JArray array)
            {
                isArray = true;
                isType = array[0].ToString();
            }
            else
            {
                isType = descriptorType?.ToString();
            }

            if (string.IsNullOrEmpty(isType))
            {
                return unknownType;
            }

            var referenceTo = descriptor?["ReferenceTo"]?.ToString();
            var referenceFilter = descriptor?["ReferenceFilter"]?.ToString();

            // On the last segment a recognised enum name or the currency value type ends the walk.
            // Any other type falls through with an empty remaining path, which the recursive call
            // turns into Unknown.
            if (paths.Length == 1)
            {
                if (Enum.TryParse(isType, true, out ColumnType ctype))
                {
                    return new Column(ctype, referenceTo, referenceFilter, isArray);
                }

                // Currency values are reported as plain Decimal columns, keeping ReferenceTo,
                // ReferenceFilter and the array flag.
                if (string.Compare(isType, "Valnonex_Persistence_Contracts_CurrencyValue", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return new Column(ColumnType.Decimal, referenceTo, referenceFilter, isArray);
                }
            }

            path = string.Join(".", paths.Skip(1));
            return GetType(usedTypes, isType, path);
        }

        /// <summary>
        /// Immutable result of GetType: the resolved column type, optional reference target and
        /// filter, and whether the field is an array.
        /// </summary>
        public sealed class Column
        {
            public Column(ColumnType type, string? referenceTo, string? referenceFilter, bool isArray)
            {
                Type = type;
                ReferenceTo = referenceTo;
                ReferenceFilter = referenceFilter;
                IsArray = isArray;
            }

            public ColumnType Type { get; }
            public string? ReferenceTo { get; }
            public string? ReferenceFilter { get; }
            public bool IsArray { get; }
        }


        /// <summary>
        /// Passes the contract through only when not in memory; an in-memory request or a null
        /// contract both give null.
        /// </summary>
        public static ContractInfo? Get(this ContractInfo contract, bool inMemory)
        {
            return !inMemory && contract != null ? contract : null;
        }
    }
}
