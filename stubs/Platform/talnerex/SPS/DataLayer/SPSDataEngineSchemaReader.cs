// Stand-in for the application platform: the schema of the data engine, read from the seed's schema tables.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Stubs.Data;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// Types and classes from SchemaObjectType / SchemaObjectClass / SchemaObjectTypeClass /
    /// SchemaObjectAttribute / SchemaMetaInfo (see <see cref="SqlDb"/> for the table layout). A table of the
    /// database that has no SchemaObjectClass row is a class too, with an ID derived from its name
    /// (so a seed may leave the schema rows out for plain lookups). Unknown names give Guid.Empty.
    /// </summary>
    public static class SPSDataEngineSchemaReader
    {
        private static readonly object Gate = new object();
        private static int _loadedVersion = -1;
        private static SchemaItemCollection<ObjectClass> _classes;
        private static SchemaItemCollection<ObjectType> _types;

        public static SchemaItemCollection<ObjectClass> ObjectClasses { get { Load(); return _classes; } }

        public static SchemaItemCollection<ObjectType> ObjectTypes { get { Load(); return _types; } }

        /// <summary>The object types that are configuration items (every type of the stand-in).</summary>
        public static SchemaItemCollection<ObjectType> ConfigurationItems => ObjectTypes;

        /// <summary>The protection states of data items (objects and fragments), from the seed's SchemaProtectedData table.</summary>
        public static ProtectedDataItemCollection ProtectedDataItems { get; } = new ProtectedDataItemCollection();

        public static Guid[] AllTypeIds() => ObjectTypes.Select(t => t.ID).ToArray();

        public static Guid ClassGetIDFromName(string className) => ObjectClasses.TryGetValue(className, out ObjectClass c) ? c.ID : Guid.Empty;

        public static Guid TypeGetIDFromName(string typeName) => ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t.ID : Guid.Empty;

        public static string ClassGetNameFromID(Guid classId) => ObjectClasses.TryGetValue(classId, out ObjectClass c) ? c.Name : null;

        public static string TypeGetNameFromID(Guid typeId) => ObjectTypes.TryGetValue(typeId, out ObjectType t) ? t.Name : null;

        /// <summary>The display name of a type in the current culture (the stand-in has one: SchemaObjectType.DisplayName, else the name).</summary>
        public static string TypeGetCultureInfo(string typeName) => ObjectTypes.TryGetValue(typeName, out ObjectType t) ? t.DisplayName ?? t.Name : null;

        /// <summary>The ID of the main class of a type.</summary>
        public static Guid TypeGetClassIDFromID(Guid typeId) => ObjectTypes.TryGetValue(typeId, out ObjectType t) && t.BaseDataDefinition != null ? t.BaseDataDefinition.ID : Guid.Empty;

        public static bool ClassExists(string className) => ObjectClasses.Contains(className);

        public static bool ClassExists(Guid classId) => ObjectClasses.Contains(classId);

        public static bool TypeExists(string typeName) => ObjectTypes.Contains(typeName);

        public static bool TypeExists(Guid typeId) => ObjectTypes.Contains(typeId);

        public static bool ClassHasAttribute(string className, string attributeName)
            => ObjectClasses.TryGetValue(className, out ObjectClass c) && c.AttributeTable.Contains(attributeName?.Trim('[', ']'));

        public static string ClassGetMetaInfo(string className, string key)
            => ObjectClasses.TryGetValue(className, out ObjectClass c) && c.MetaInfo.TryGetValue(key, out string v) ? v : null;

        public static string ClassGetMetaInfo(Guid classId, string key)
            => ObjectClasses.TryGetValue(classId, out ObjectClass c) && c.MetaInfo.TryGetValue(key, out string v) ? v : null;

        public static string TypeGetMetaInfo(string typeName, string key)
            => ObjectTypes.TryGetValue(typeName, out ObjectType t) && t.MetaInfo.TryGetValue(key, out string v) ? v : null;

        public static string TypeGetMetaInfo(Guid typeId, string key)
            => ObjectTypes.TryGetValue(typeId, out ObjectType t) && t.MetaInfo.TryGetValue(key, out string v) ? v : null;

        /// <summary>A stable ID for a class or type known only by its table.</summary>
        public static Guid NameToId(string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToUpperInvariant())));
        }

        /// <summary>The relations of the schema: one per relation attribute (SchemaObjectAttribute rows with a target class).</summary>
        public static List<ObjectRelation> ObjectRelations
            => ObjectClasses.SelectMany(c => c.AttributeTable).Where(a => a.IsRelation).Select(a => new ObjectRelation(a)).ToList();

        /// <summary>The attribute with this ID (SchemaObjectAttribute.ID) and its class, or null.</summary>
        public static SPSReaderAttribute GetReaderAttribute(Guid attributeId)
        {
            foreach (ObjectClass c in ObjectClasses)
                foreach (ObjectAttribute a in c.AttributeTable)
                    if (a.ID == attributeId && attributeId != Guid.Empty)
                        return new SPSReaderAttribute { ID = a.ID, Name = a.Name, BelongsToClass = c.Name, BelongsToClassID = c.ID };
            return null;
        }

        /// <summary>The attribute of the class with this name, or null.</summary>
        public static SPSReaderAttribute ClassGetReaderAttribute(string className, string attributeName) =>
            className != null && attributeName != null && ObjectClasses.TryGetValue(className, out ObjectClass c) && c.AttributeTable.TryGetValue(attributeName, out ObjectAttribute a)
                ? new SPSReaderAttribute { ID = a.ID, Name = a.Name, BelongsToClass = c.Name, BelongsToClassID = c.ID }
                : null;

        /// <summary>Forgets the loaded schema (read again on next use).</summary>
        public static void Reset()
        {
            lock (Gate) _loadedVersion = -1;
        }

        private static void Load()
        {
            lock (Gate)
            {
                if (_loadedVersion == SqlDb.Version && _classes != null) return;
                lock (SqlDb.SyncRoot)
                {
                    var classes = new SchemaItemCollection<ObjectClass>();
                    var types = new SchemaItemCollection<ObjectType>();
                    var byId = new Dictionary<Guid, ObjectClass>();
                    if (SqlDb.TableExists("SchemaObjectClass"))
                        foreach (DataRow row in SqlDb.Query("SELECT * FROM SchemaObjectClass", null).Rows)
                        {
                            var c = new ObjectClass
                            {
                                ID = ToGuid(row["ID"]),
                                Name = (string)row["Name"],
                                DisplayName = Col(row, "DisplayName") as string,
                                ClassType = Col(row, "ClassType") is DBNull || Col(row, "ClassType") == null ? ObjectClassType.Class : (ObjectClassType)Convert.ToInt32(Col(row, "ClassType")),
                            };
                            if (Col(row, "DisplayExpression") is string dex && dex.Length > 0) c.MetaInfo["DisplayExpression"] = dex;
                            classes.Add(c.ID, c.Name, c);
                            byId[c.ID] = c;
                        }
                    var typeTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    if (SqlDb.TableExists("SchemaObjectType"))
                        foreach (DataRow row in SqlDb.Query("SELECT * FROM SchemaObjectType", null).Rows)
                        {
                            var t = new ObjectType { ID = ToGuid(row["ID"]), Name = (string)row["Name"], DisplayName = Col(row, "DisplayName") as string };
                            object baseClass = Col(row, "BaseClass");
                            if (baseClass != null && !(baseClass is DBNull) && byId.TryGetValue(ToGuid(baseClass), out ObjectClass bc)) t.BaseDataDefinition = bc;
                            types.Add(t.ID, t.Name, t);
                            typeTables.Add(t.Name);
                        }
                    if (SqlDb.TableExists("SchemaObjectTypeClass"))
                        foreach (DataRow row in SqlDb.Query("SELECT TypeID, ClassID FROM SchemaObjectTypeClass", null).Rows)
                            if (types.TryGetValue(ToGuid(row[0]), out ObjectType t) && byId.TryGetValue(ToGuid(row[1]), out ObjectClass c))
                            {
                                t.RelatedClasses.Add(c);
                                c.UsedInTypes.Add(t);
                            }
                    foreach (ObjectType t in types)
                    {
                        if (t.BaseDataDefinition != null && !t.RelatedClasses.Contains(t.BaseDataDefinition)) { t.RelatedClasses.Insert(0, t.BaseDataDefinition); t.BaseDataDefinition.UsedInTypes.Add(t); }
                        if (t.BaseDataDefinition == null && t.RelatedClasses.Count > 0) t.BaseDataDefinition = t.RelatedClasses[0];
                    }
                    // every other table is a class known by its name
                    foreach (DataRow row in SqlDb.Query("SELECT name FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite%'", null).Rows)
                    {
                        string name = (string)row[0];
                        if (classes.Contains(name) || typeTables.Contains(name) || name.StartsWith("Schema", StringComparison.OrdinalIgnoreCase) || name.Equals("sysobjects", StringComparison.OrdinalIgnoreCase)) continue;
                        var c = new ObjectClass { ID = NameToId(name), Name = name, DisplayName = name, ClassType = ObjectClassType.Class };
                        classes.Add(c.ID, c.Name, c);
                        byId[c.ID] = c;
                    }
                    foreach (ObjectClass c in classes)
                        foreach (string column in SqlDb.Columns(c.Name))
                            c.AttributeTable.Add(Guid.Empty, column, new ObjectAttribute { Name = column, Class = c, Type = AttributeType.Unknown });
                    if (SqlDb.TableExists("SchemaObjectAttribute"))
                        foreach (DataRow row in SqlDb.Query("SELECT * FROM SchemaObjectAttribute", null).Rows)
                        {
                            if (!byId.TryGetValue(ToGuid(row["ClassID"]), out ObjectClass c)) continue;
                            string name = (string)row["Name"];
                            if (!c.AttributeTable.TryGetValue(name, out ObjectAttribute a))
                            {
                                a = new ObjectAttribute { Name = name, Class = c };
                                c.AttributeTable.Add(Guid.Empty, name, a);
                            }
                            a.ID = Col(row, "ID") is DBNull || Col(row, "ID") == null ? Guid.Empty : ToGuid(row["ID"]);
                            if (!(Col(row, "Type") is DBNull) && Col(row, "Type") != null) a.Type = (AttributeType)Convert.ToInt32(row["Type"]);
                            object target = Col(row, "TargetClassID");
                            if (target != null && !(target is DBNull) && byId.TryGetValue(ToGuid(target), out ObjectClass tc)) a.TargetClassName = tc.Name;
                            a.TargetColumn = Col(row, "TargetColumn") as string;
                            a.RelationTable = Col(row, "RelationTable") as string;
                            a.RelationTargetColumn = Col(row, "RelationTargetColumn") as string;
                        }
                    if (SqlDb.TableExists("SchemaMetaInfo"))
                        foreach (DataRow row in SqlDb.Query("SELECT Target, Name, [Key], Value FROM SchemaMetaInfo", null).Rows)
                        {
                            string target = row[0] as string, name = row[1] as string, key = row[2] as string;
                            if (key == null) continue;
                            if (string.Equals(target, "Type", StringComparison.OrdinalIgnoreCase))
                            { if (types.TryGetValue(name, out ObjectType t)) t.MetaInfo[key] = row[3] as string; }
                            else if (string.Equals(target, "Attribute", StringComparison.OrdinalIgnoreCase))
                            {
                                // Name is "Class.Attribute"
                                int dot = name?.LastIndexOf('.') ?? -1;
                                if (dot > 0 && classes.TryGetValue(name.Substring(0, dot), out ObjectClass ac) && ac.AttributeTable.TryGetValue(name.Substring(dot + 1), out ObjectAttribute aa))
                                    aa.MetaInfo[key] = row[3] as string;
                            }
                            else if (classes.TryGetValue(name, out ObjectClass c)) c.MetaInfo[key] = row[3] as string;
                        }
                    _classes = classes;
                    _types = types;
                    _loadedVersion = SqlDb.Version;
                }
            }
        }

        private static object Col(DataRow row, string name) => row.Table.Columns.Contains(name) ? row[name] : null;

        private static Guid ToGuid(object value) => value is Guid g ? g : Guid.Parse(Convert.ToString(value));
    }
}
