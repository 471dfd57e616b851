namespace Valnonex.CUSTUtility.Core
{

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using talnerex.SPS.DataLayer;

    /// <summary>
    /// Manages a global repository of custom data within the domain MPL. Containers will be created on demand when written to.
    /// </summary>
    public static class MplCustomData
    {

        #region CSharp Conversions

        /// <summary>
        /// Converts a custom value data type to its corresponding CSharp data type name.
        /// </summary>
        /// <param name="valueType">The custom value data type to convert</param>
        /// <returns>The corresponding CSharp data type name as a string, or "string" as default</returns>
        public static string ToCsharp(this ValueDataType valueType)
        {
            // Stored and Password types, like every type not listed here, map to "string".
            switch (valueType)
            {
                // Relation values are stored as object ids, so they share the Guid mapping.
                case ValueDataType.Guid:
                case ValueDataType.Relation:
                    return "Guid";
                case ValueDataType.Integer:
                    return "int";
                case ValueDataType.LongInteger:
                    return "long";
                case ValueDataType.Float:
                    return "double";
                case ValueDataType.Blob:
                case ValueDataType.Binary:
                    return "byte[]";
                case ValueDataType.Boolean:
                case ValueDataType.Bit:
                    return "bool";
                case ValueDataType.Decimal:
                    return "decimal";
                case ValueDataType.Color:
                    return "Color";
                case ValueDataType.DateTime:
                    return "DateTime";
            }

            // The fallback also covers Text, MailAddress, Version, Url, Timespan, PhoneNumber,
            // Password and IpAddress.
            return "string";
        }

        #endregion

        #region Load Namespace

        /// <summary>
        /// Loads a custom namespace and its associated values from the database into the static repository.
        /// </summary>
        /// <param name="name">The name of the namespace to load</param>
        /// <param name="loadCustomValues">Whether to load custom values for the namespace</param>
        /// <param name="loadCustomStrings">Whether to load custom strings for the namespace</param>
        /// <param name="loadMappings">Whether to load mappings for the namespace</param>
        /// <returns>The loaded CustomNamespace object containing the namespace data and values, or null if not found</returns>
        static CustomNamespace LoadNamespace(string name, bool loadCustomValues = true, bool loadCustomStrings = false, bool loadMappings = false)
        {
            // The namespace header is cached for the process lifetime. Reset() does not clear
            // _customNamespaces, so a namespace stays known once it has been found.
            var myNamespace = _customNamespaces.TryGetValue(name, out var t) ? t : null;
            // Only a cache miss queries the database. A namespace missing from the table leaves
            // myNamespace null, and the method then returns null.
            if (myNamespace == null)
            {
                // Single quotes are doubled because the name is placed inside a SQL string
                // literal. For example, O'Brien becomes 'O''Brien'.
                var settingsResult = DataLayerUtils.LoadSqlTable("SELECT * FROM [MPLProjectSettings] WHERE [Namespace]='" + name.Replace("'", "''") + "'");
                // When the query fails, the method acts as if the namespace did not exist and
                // returns null.
                if (settingsResult.Ok)
                {
                    // Only the first matching row is used. The break below ignores any further
                    // rows with the same namespace.
                    foreach (DataRow dr in settingsResult.Data.Rows)
                    {
                        var settingsType = dr.GetGuid("UsedInTypeMPLProjectSettingsType");
                        // The stored spelling replaces the caller's spelling. The cache key is
                        // then the database casing, and lookups still match because the list
                        // ignores case.
                        name = dr.GetString("Namespace");
                        myNamespace = new CustomNamespace(settingsType, name);
                        _customNamespaces[name] = myNamespace;
                        break;
                    }
                }
            }
            if (myNamespace != null)
            {
                // loadCustomValues defaults to true, so each call to LoadNamespace(name) rebuilds
                // the value list from the database. Passing false reuses the list only if it has
                // already been built.
                if (myNamespace._customValues == null || loadCustomValues)
                {
                    // A fresh list replaces the old one. CustomValue objects that callers got
                    // earlier are not updated after a reload.
                    myNamespace._customValues = new SortedList<string, CustomValue>(StringComparer.OrdinalIgnoreCase);
                    // Values are linked to the namespace by its object id. ObjectId is a Guid, so
                    // it needs no quote escaping.
                    var settingsResult = DataLayerUtils.LoadSqlTable("SELECT * FROM [MPLProjectSettingsCustomValue] WHERE [Expression-ObjectID]='" + myNamespace.ObjectId + "'");
                    if (settingsResult.Ok)
                    {
                        foreach (DataRow dr in settingsResult.Data.Rows)
                        {
                            var key = dr.GetString("Key");
                            var fragmentId = dr.GetGuid("ID");
                            var rawValue = dr.GetString("Value");
                            // The DisplayValue and SortOrder columns are optional. Their presence
                            // is checked so the code also works with a schema that lacks them.
                            var displayValue = settingsResult.Data.Columns.Contains("DisplayValue") ? dr.GetString("DisplayValue") : null;
                            // If DisplayValue is null, the raw value is shown instead. For
                            // example, a row with Value "42" and no DisplayValue displays "42".
                            if (displayValue == null)
                            {
                                displayValue = rawValue;
                            }
                            var value = displayValue;
                            // Rows without a SortOrder column get 10. That is the same default
                            // GetValues uses.
                            var sortOrder = settingsResult.Data.Columns.Contains("SortOrder") ? dr.GetInteger("SortOrder") : 10;
                            // Several rows can share one key, and each row becomes one entry.
                            // Metadata such as DataType and ReadOnly is taken only from the first
                            // row seen for a key.
                            if (!myNamespace._customValues.TryGetValue(key, out var customValue))
                            {
                                customValue = new CustomValue(myNamespace, key);
                                foreach (DataColumn dc in settingsResult.Data.Columns)
                                {
                                    // Null columns are skipped, so the property keeps its default.
                                    // For example, Nullable and ReadOnly stay false and DataType
                                    // stays String (0).
                                    if (!dr.IsNull(dc))
                                    {
                                        switch (dc.ColumnName)
                                        {
                                            case "KeyLabel":
                                                customValue.KeyLabel = dr.GetString(dc);
                                                break;
                                            case "ExternalKey":
                                                customValue.ExternalKey = dr.GetString(dc);
                                                break;
                                            case "ReadOnly":
                                                customValue.ReadOnly = dr.GetBool(dc);
                                                break;
                                            case "Nullable":
                                                customValue.Nullable = dr.GetBool(dc);
                                                break;
                                            case "MaxLength":
                                                // MaxLength falls back to -1 when the value cannot
                                                // be read as an integer.
                                                customValue.MaxLength = dr.GetInteger(dc, -1);
                                                break;
                                            case "Format":
                                                customValue.Format = dr.GetString(dc);
                                                break;
                                            case "SortOrder":
                                                // This uses the sortOrder value computed above, so a
                                                // missing column still yields 10 here.
                                                customValue.SortOrder = sortOrder;
                                                break;
                                            case "DisplayHint":
                                                customValue.DisplayHint = dr.GetString(dc);
                                                break;
                                            case "RelationClass":
                                                customValue.RelationClass = dr.GetString(dc);
                                                break;
                                            case "DataType":
                                                // The integer is cast straight to the enum. Stored
                                                // numbers must therefore match the explicit values
                                                // in ValueDataType.
                                                customValue.DataType = (ValueDataType)dr.GetInteger(dc);
                                                break;
                                            case "RelationFilter":
                                                customValue.RelationFilter = dr.GetString(dc);
                                                break;
                                        }
                                    }
                                }
                                myNamespace._customValues[key] = customValue;
                            }

                            // The CustomValueEntry constructor adds the entry to
                            // customValue._values itself. That is why a new entry needs no
                            // explicit Add. Matching on FragmentID keeps one entry per database
                            // row.
                            var val = customValue._values.FirstOrDefault(a => a.FragmentID == fragmentId) ??
                                      new CustomValueEntry(customValue) { FragmentID = fragmentId };
                            // Setting RawValue clears Resolved, so the next ResolvedValue read
                            // parses the new text again.
                            val.RawValue = rawValue;
                            val.DisplayValue = value;
                            val.SortOrder = sortOrder;
                        }
                    }
                }
            }
            return myNamespace;
        }

        /// <summary>
        /// Preloads a custom namespace from the database into the static repository.
        /// </summary>
        /// <param name="name">The name of the namespace to preload</param>
        /// <param name="loadCustomValues">Whether to load custom values for the namespace</param>
        /// <param name="loadCustomStrings">Whether to load custom strings for the namespace</param>
        /// <param name="loadMappings">Whether to load mappings for the namespace</param>
        public static void PreloadNamespace(string name, bool loadCustomValues = true, bool loadCustomStrings = false, bool loadMappings = false)
        {
            // This only fills the caches. With the defaults it always reloads the namespace's
            // values from the database.
            LoadNamespace(name, loadCustomValues, loadCustomStrings, loadMappings);
        }

        #endregion

        #region Object/SerializedData

        #region Large Scale Value Retrieval

        /// <summary>
        /// Returns all custom values in a dictionary with the custom value keys as keys.
        /// </summary>
        /// <param name="name">The namespace name to retrieve values from</param>
        /// <returns>A sorted list of key-value pairs where the key is the custom value key and the value is the raw value. Will not be null but may be empty.</returns>
        public static SortedList<string, object> AllValues(string name)
        {
            // This list is case-sensitive, unlike the caches. Keys that differ only in case would
            // each get an entry here.
            var idx = new SortedList<string, object>();
            var myNamespace = LoadNamespace(name);
            if (myNamespace != null)
            {
                foreach (var customValue in myNamespace._customValues.Values)
                {
                    // LoadNamespace keeps the stored values in the entries, so the raw value of the
                    // first entry is returned.
                    idx[customValue.Key] = customValue._values.FirstOrDefault()?.RawValue;
                }
            }

            return idx;
        }

        /// <summary>
        /// Returns an explicit value entry list for a namespace and key.
        /// </summary>
        /// <param name="name">The namespace name</param>
        /// <param name="key">The key name</param>
        /// <returns>The GenericResult containing value entries or error information</returns>
        public static GenericResult<CustomValueEntryList> GetValueEntries(string name, string key)
        {
            // LoadNamespace reloads the values here, so every typed getter below queries the
            // database on each call.
            var myNamespace = LoadNamespace(name);
            if (myNamespace != null)
            {
                if (myNamespace._customValues.TryGetValue(key, out var a))
                {
                    // The result is a new list over the same entry objects. Adding or removing
                    // entries does not affect the cache, but changing an entry does.
                    return new GenericResult<CustomValueEntryList>(new CustomValueEntryList(a._values));
                }
            }
            // A failed result means the namespace or key is missing. It does not mean that parsing
            // failed.
            return new GenericResult<CustomValueEntryList>(false, null, $"Value for {name}.{key} could not be found.");
        }

        /// <summary>
        /// Data is the namespace and Data2 is the value. On failure Data can still hold the
        /// namespace, which lets SetValue tell a missing key from a missing namespace.
        /// </summary>
        internal static GenericResult<CustomNamespace, CustomValue> GetCustomValue(string name, string key)
        {
            var myNamespace = LoadNamespace(name);
            if (myNamespace != null)
            {
                if (myNamespace._customValues.TryGetValue(key, out var a))
                {
                    return new GenericResult<CustomNamespace, CustomValue>(myNamespace, a);
                }
            }
            // myNamespace is passed along even on failure, so callers can create just the key.
            return new GenericResult<CustomNamespace, CustomValue>(false, myNamespace, null, $"Value for {name}.{key} could not be found.");
        }

        /// <summary>
        /// Creates a new custom value that can be saved with full data control without loading from the database.
        /// </summary>
        /// <param name="namespaceObjectId">The object ID of the namespace</param>
        /// <param name="namespaceName">The name of the namespace</param>
        /// <returns>A new CustomValue instance</returns>
        public static CustomValue NewCustomValue(Guid namespaceObjectId, string namespaceName)
        {
            // This builds the value without a database lookup. The namespace object is new and is
            // not added to any cache.
            return new CustomValue(new CustomNamespace(namespaceObjectId, namespaceName));
        }

        /// <summary>
        /// Because the error flag is true, any use of this property is a compile error.
        /// </summary>
        [Obsolete("Please obtain the Storage connection otherwise.", true)]
        public static string DatabaseFileStorage => talnerex.SPS.Config.Provider.Settings["talnerex.SPS.DatabaseFileStorage-connectionString"];

        #endregion

        /// <summary>
        /// Resets all data, forcing a reload on next access.
        /// </summary>
        public static void Reset()
        {
            // _customNamespaces is not cleared, so namespace headers and their ObjectIds survive a
            // reset.
            _customStrings.Clear();
            _customValues.Clear();
        }

        /// <summary>
        /// Resets the data in <paramref name="nameSpace"/>, forcing a reload on next access.
        /// </summary>
        /// <param name="nameSpace">The namespace to reset</param>
        public static void Reset(string nameSpace)
        {
            // String cache keys have the form "lcid|namespace|key", for example
            // "1031|Mail|Subject". Matching "|Mail|" selects every language for that namespace.
            var keys = _customStrings.Keys.Where(a => a.ContainsString("|" + nameSpace + "|", StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var key in keys)
            {
                _customStrings.Remove(key);
            }

            // Typed values are cached under the namespace name alone, so an equality match is
            // enough.
            keys = _customValues.Keys.Where(a => string.Equals(a, nameSpace, StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var key in keys)
            {
                _customValues.Remove(key);
            }
        }

        /// <summary>
        /// All three caches are plain static SortedLists with no locking, and all of them ignore
        /// case when comparing keys.
        /// </summary>
        private static SortedList<string, CustomNamespace> _customNamespaces = new SortedList<string, CustomNamespace>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Key format is "lcid|namespace|key", for example "1033|Mail|Subject".
        /// </summary>
        private static SortedList<string, string> _customStrings = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This holds the namespaces built by GetValues, keyed by namespace name. It is separate
        /// from _customNamespaces, which LoadNamespace uses.
        /// </summary>
        private static SortedList<string, CustomNamespace> _customValues = new SortedList<string, CustomNamespace>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// SetValue passes this id to ObjectRequest.CreateObject when it creates a missing
        /// namespace.
        /// </summary>
        static Guid _settingsTypeId = new Guid("dc19c606-419c-4cc7-8986-fff9b592e3fe");

        /// <summary>
        /// Data is filled only by GetValues: key → sort order → (fragment id, parsed value).
        /// _customValues is filled by LoadNamespace and SetValue.
        /// </summary>
        internal class CustomNamespace
        {

            /// <summary>
            /// Used by GetValues through an object initializer that sets Name and ObjectId.
            /// </summary>
            public CustomNamespace()
            {

            }

            public CustomNamespace(string name)
            {
                // A new random id. Nothing is stored in the database by this constructor.
                ObjectId = Guid.NewGuid();
                Name = name;
            }

            public CustomNamespace(Guid objectId, string name)
            {
                ObjectId = objectId;
                Name = name;
            }

            public Guid ObjectId;
            public string Name;
            /// <summary>
            /// The inner list is sorted by SortOrder, so First() is the entry with the lowest sort
            /// order.
            /// </summary>
            public SortedList<string, SortedList<int, Pair<Guid, object>>> Data = new SortedList<string, SortedList<int, Pair<Guid, object>>>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// This stays null until LoadNamespace or SetValue assigns it. Code that reads it must
            /// load the namespace first.
            /// </summary>
            internal SortedList<string, CustomValue> _customValues = null;
            public override string ToString()
            {
                return Name;
            }

            public string ToJson()
            {
                // Only the first value per key, by lowest sort order, goes into the output. An
                // empty inner list would make First() throw.
                return "{" + Environment.NewLine + Data.Select(a => a.Key.ToEcmaString() + ": " + a.Value.First().Value.Second.ToEcmaValue(true)).Join("," + Environment.NewLine) + Environment.NewLine + "}";
            }
        }

        #endregion

        #region Key Caching

        /// <summary>
        /// Gets a custom string value for the specified namespace and key using the current UI culture.
        /// </summary>
        /// <param name="nameSpace">The namespace</param>
        /// <param name="key">The key</param>
        /// <param name="defaultResult">Default value if not found</param>
        /// <returns>The custom string value or default result</returns>
        public static string GetCustomString(string nameSpace, string key, string defaultResult = null)
        {
            // The LCID of the UI culture selects the language. For example, en-US is 1033.
            return GetCustomString(nameSpace, key, Thread.CurrentThread.CurrentUICulture.LCID, defaultResult);
        }

        /// <summary>
        /// Gets a custom string value for the specified namespace, key, and language.
        /// </summary>
        /// <param name="nameSpace">The namespace</param>
        /// <param name="key">The key</param>
        /// <param name="lcid">The language code</param>
        /// <param name="defaultResult">Default value if not found</param>
        /// <returns>The custom string value or default result</returns>
        public static string GetCustomString(string nameSpace, string key, int lcid, string defaultResult = null)
        {
            // The cache key for this lookup. The same format is used for every entry stored below.
            var found = string.Format("{0}|{1}|{2}", lcid, nameSpace, key);
            // A cache miss reloads all strings of the namespace, not just the one key. A key that
            // is still missing afterwards causes the same query on every call.
            if (!_customStrings.TryGetValue(found, out var result))
            {
                // The UI culture is switched so that SimpleLoad returns texts in the requested
                // language. Afterwards the previous culture is put back.
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                // new CultureInfo throws for an unknown LCID. The culture has not been switched
                // yet at that point.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lcid);
                var tbl = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("MPLProjectSettings"), "T(MPLProjectSettingsCustomString).Key AS StringKey,T(MPLProjectSettingsCustomString).Value AS StringValue", string.Format("Namespace = '{0}'", nameSpace.Replace("'", "''")));
                foreach (DataRow row in tbl.Rows)
                {
                    var stringKey = row.GetString("StringKey");
                    var stringValue = row.GetString("StringValue");
                    // Rows with a blank key are skipped because they cannot be looked up.
                    if (!string.IsNullOrWhiteSpace(stringKey))
                    {
                        var stringCacheKey = string.Format("{0}|{1}|{2}", lcid, nameSpace, stringKey);
                        // An existing entry is overwritten, so a later row with the same key wins.
                        _customStrings[stringCacheKey] = stringValue;
                    }
                }
                // This restore is not in a finally block. If SimpleLoad throws, the thread keeps
                // the changed culture.
                Thread.CurrentThread.CurrentUICulture = currentCulture;
            }

            // Read again, because the load above may have added the key.
            _customStrings.TryGetValue(found, out result);

            // An empty or whitespace-only text counts as missing and yields defaultResult.
            return string.IsNullOrWhiteSpace(result) ? defaultResult : result;
        }

        #endregion

        #region Value Writes

        /// <summary>
        /// Sets the value of a custom value with the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace name</param>
        /// <param name="key">The key name</param>
        /// <param name="value">The value to set</param>
        /// <param name="createIfMissing">Whether to create the value if it doesn't exist</param>
        /// <param name="dataType">The data type of the value</param>
        /// <returns>A GenericResult containing the custom value or error information</returns>
        public static GenericResult<CustomValue> SetValue(string nameSpace, string key, object value, bool createIfMissing = false, ValueDataType dataType = ValueDataType.String)
        {
            // dataUpdated is assigned here but not read anywhere.
            var dataUpdated = true;
            // The invariant culture keeps stored numbers parseable by the invariant parsers in
            // ResolvedValue. For example, 1.5 is stored as "1.5", never as "1,5". A null value
            // becomes "".
            var sqlValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            // The display text defaults to the same text as the stored value.
            var originalValue = sqlValue;

            if (value is DateTime)
            {
                // An ISO-like form that DateTime.TryParse with the invariant culture reads back.
                // For example, "2020-01-31 13:05:00.000".
                sqlValue = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                // A readable form is stored for display only; it is never parsed back.
                originalValue = ((DateTime)value).ToString("dddd, dd MM yyyy, HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            else if (value is bool)
            {
                // Booleans are stored as "1" or "0". ResolvedValue reads them back through its
                // integer fallback, where anything greater than 0 is true.
                sqlValue = (bool)value ? "1" : "0";
                originalValue = (bool)value ? "True" : "False";
            }
            else if (dataType == ValueDataType.Password)
            {
                // The machine-scope protection means only code running on the same machine can
                // decrypt the value.
                var encrypted = Encryptor.EncryptString(sqlValue, DataProtectionScope.LocalMachine);
                // If encryption fails, an empty string is stored and the plain text is never
                // written.
                sqlValue = encrypted.Ok ? encrypted.Data : "";
                // The plain password is never used as the display text. A fixed mask is shown
                // instead.
                originalValue = encrypted.Ok ? "--------" : "";
            }

            // After this call, Data is the namespace, which may be null, and Data2 is the value,
            // which may be null.
            var nsVal = GetCustomValue(nameSpace, key);

            // The namespace is created only when it is missing and the caller allowed creation.
            if (nsVal.Data == null && createIfMissing)
            {
                var creator = ObjectRequest.CreateObject(_settingsTypeId);
                creator["MPLProjectSettings"]["Namespace"] = nameSpace;
                // The namespace object is saved before the value insert below, so the new value
                // can point to its ObjectID.
                creator.Update();
                nsVal.Data = new CustomNamespace(creator.ObjectID, nameSpace);
                // The new namespace starts with an empty value list. Nothing is loaded, because
                // the namespace was just created.
                nsVal.Data._customValues = new SortedList<string, CustomValue>(StringComparer.OrdinalIgnoreCase);
                // The new namespace is registered in the header cache, so later lookups find it
                // without a database round trip.
                _customNamespaces[nameSpace] = nsVal.Data;
            }

            if (nsVal.Data != null)
            {
                // A missing key without createIfMissing falls through to the failure result.
                if (nsVal.Data2 == null && createIfMissing)
                {
                    // OUTPUT INTO a table variable returns the generated row ID in the same batch.
                    // All string parts have their quotes doubled. The data type is written as its
                    // numeric value.
                    var newValue = DataLayerUtils.LoadSqlTable("DECLARE @valueId TABLE ( [ID] UNIQUEIDENTIFIER ); INSERT INTO [MPLProjectSettingsCustomValue] ([UsedInTypeMPLProjectSettingsType],[Key],[Value],[DisplayValue],[DataType]) OUTPUT Inserted.[ID] INTO @valueId VALUES ('" + nsVal.Data.ObjectId + "','" + key.Replace("'", "''") + "','" + sqlValue.Replace("'", "''") + "','" + originalValue.Replace("'", "''") + "'," + (int)dataType + ");SELECT [ID] FROM @valueId");
                    if (newValue.Ok)
                    {
                        // The OUTPUT clause returns one row, which holds the generated ID.
                        var newId = newValue.Data.Rows[0].GetGuid("ID");
                        nsVal.Data2 = new CustomValue(nsVal.Data, key);
                        nsVal.Data2.DataType = dataType;
                        // The constructor adds this entry to nsVal.Data2, so it is linked to the
                        // value even though ver is not used again.
                        var ver = new CustomValueEntry(nsVal.Data2) { FragmentID = newId, RawValue = sqlValue, DisplayValue = originalValue };
                        // Add throws if the key already exists. That cannot happen here because
                        // Data2 was null, which means the key was not in the list.
                        nsVal.Data._customValues.Add(key, nsVal.Data2);
                        // If the insert fails, execution falls through to the failure result and
                        // the caches are left unchanged.
                        return new GenericResult<CustomValue>(nsVal.Data2);
                    }
                }
                else if (nsVal.Data2 != null)
                {
                    // Only the first entry is written. Further entries for a multi-valued key keep
                    // their values. A value with no entries makes Values[0] throw.
                    var current = nsVal.Data2.Values[0];
                    // The row is selected by its fragment id. OUTPUT returns the id only if a row
                    // was actually updated.
                    var sql = DataLayerUtils.LoadSqlTable("DECLARE @valueId TABLE ( [ID] UNIQUEIDENTIFIER );UPDATE [MPLProjectSettingsCustomValue] SET [Value]='" + sqlValue.Replace("'", "''") + "',[DisplayValue]='" + originalValue.Replace("'", "''") + "' OUTPUT Inserted.[ID] INTO @valueId WHERE [ID]='" + current.FragmentID + "';SELECT [ID] FROM @valueId");
                    // The in-memory entry changes only when the statement succeeds. Setting
                    // RawValue also clears the cached parse result.
                    if (sql.Ok)
                    {
                        current.RawValue = sqlValue;
                        current.DisplayValue = originalValue;
                    }

                    // The value is returned whether or not the update succeeded.
                    return new GenericResult<CustomValue>(nsVal.Data2);
                }
            }

            return new GenericResult<CustomValue>(false, null, "Could not set value for " + nameSpace + "." + key);
        }

        #endregion

        #region Value Safe Read Access

        /// <summary>
        /// Retrieves a list of values associated with a specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace of the values to retrieve</param>
        /// <param name="key">The key of the values to retrieve</param>
        /// <returns>A GenericResult containing a list of key-value pairs or error information</returns>
        private static GenericResult<CustomNamespace, List<Pair<Guid, object>>> GetValues(string nameSpace, string key)
        {
            // typeId is looked up here but not used in this method.
            var typeId = SPSDataEngineSchemaReader.TypeGetIDFromName("MPLProjectSettingsType");
            // Whether the SortOrder attribute exists decides whether the column is selected and
            // read below.
            var hasSortOrder = SPSDataEngineSchemaReader.ClassHasAttribute("MPLProjectSettingsCustomValue", "SortOrder");

            SortedList<int, Pair<Guid, object>> vals = null;

            // This cache is separate from the LoadNamespace caches and is filled only by this
            // method.
            if (!_customValues.TryGetValue(nameSpace, out var myNamespace))
            {
                myNamespace = null;
            }
            else
            {
                myNamespace.Data.TryGetValue(key, out vals);
            }

            // A miss on either the namespace or the key reloads all keys of the namespace. A key
            // that does not exist causes this query on every call.
            if (myNamespace == null || vals == null)
            {
                // The filter doubles single quotes because the namespace is placed inside a quoted
                // literal.
                var tbl = FragmentRequestReport.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("MPLProjectSettingsCustomValue"), "ID AS FID," + (hasSortOrder ? "SortOrder," : "") + "Key,MaxLength,Nullable,Value,DataType,T(MPLProjectSettings).Namespace AS Namespace,UsedInTypeMPLProjectSettingsType", "T(MPLProjectSettings).Namespace = '" + nameSpace.Replace("'", "''") + "'");
                foreach (DataRow row in tbl.Rows)
                {
                    // The stored spelling is used as the cache key. The list ignores case, so
                    // later lookups still match.
                    nameSpace = row.GetString("Namespace");
                    if (!_customValues.TryGetValue(nameSpace, out myNamespace))
                    {
                        myNamespace = new CustomNamespace
                        {
                            Name = nameSpace,
                            ObjectId = row.GetGuid("UsedInTypeMPLProjectSettingsType"),
                        };
                        _customValues[nameSpace] = myNamespace;
                    }

                    // A value that cannot be parsed is kept as null and is not skipped.
                    object obj = null;
                    var type = (ValueDataType)row.GetInteger("DataType");
                    var fragmentId = row.GetGuid("FID");
                    var keyName = row.GetString("Key");
                    var nullable = row.GetBool("Nullable");
                    var value = row.GetString("Value");
                    // Missing or unreadable sort orders become 10, the same default LoadNamespace
                    // uses.
                    var sortOrder = hasSortOrder ? row.GetInteger("SortOrder", 10) : 10;
                    switch (type)
                    {
                        case ValueDataType.Guid:
                        case ValueDataType.Relation:
                            if (Guid.TryParse(value, out var guidValue))
                                obj = guidValue;
                            break;
                        case ValueDataType.Integer:
                            if (int.TryParse(value, out var intValue))
                                obj = intValue;
                            break;
                        case ValueDataType.DateTime:
                            // AssumeLocal treats strings without a zone as local time. The
                            // invariant culture matches the "yyyy-MM-dd HH:mm:ss.fff" form written
                            // by SetValue.
                            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dateValue))
                                obj = dateValue;
                            break;
                        case ValueDataType.LongInteger:
                            // long.TryParse and int.TryParse use the current culture. The Float
                            // and Decimal cases use the invariant culture.
                            if (long.TryParse(value, out var longValue))
                                obj = longValue;
                            break;
                        case ValueDataType.Float:
                            if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue))
                                obj = doubleValue;
                            break;
                        // Blob and Binary contents are not read here, so their values are always
                        // null.
                        case ValueDataType.Blob:
                            obj = null;
                            break;
                        case ValueDataType.Boolean:
                        case ValueDataType.Bit:
                            // "True" and "False" in any case are read first. After that, integers
                            // are read, where any value greater than 0 counts as true. For
                            // example, "1" gives true and "0" gives false.
                            if (bool.TryParse(value, out var boolValue))
                                obj = boolValue;
                            else
                            {
                                if (int.TryParse(value, out var nBoolValue))
                                    obj = nBoolValue > 0;
                            }

                            break;
                        case ValueDataType.Decimal:
                            if (decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var decimalValue))
                                obj = decimalValue;
                            break;
                        case ValueDataType.Binary:
                            obj = null;
                            break;
                        case ValueDataType.Color:
                            // A leading "#" or "0x" selects hex parsing; anything else is treated
                            // as an ARGB integer. For example, "#FF0000" is parsed as hex and
                            // "-65536" as an integer. A null stored value would make StartsWith
                            // throw.
                            obj = value.ParseColor(new[] { "#", "0x" }.Any(a => value.StartsWith(a)) ? ColorFormat.Hex : ColorFormat.Int).Data;
                            break;
                        default:
                            // String, Text and the remaining types keep the raw text. Password
                            // values stay encrypted here.
                            obj = value;
                            break;
                    }
                    if (!myNamespace.Data.TryGetValue(keyName, out vals))
                    {
                        vals = new SortedList<int, Pair<Guid, object>>();
                        myNamespace.Data[keyName] = vals;
                    }
                    // Entries are indexed by sort order. Two rows with the same sort order, for
                    // example both with the default 10, leave only the one read last.
                    vals[sortOrder] = new Pair<Guid, object>(fragmentId, obj);
                }
            }

            // myNamespace is null only if the namespace had no rows at all.
            if (myNamespace != null)
            {
                if (myNamespace.Data.TryGetValue(key, out vals))
                {
                    // The values are returned in ascending sort order.
                    return new GenericResult<CustomNamespace, List<Pair<Guid, object>>>(myNamespace, vals.Values.ToList());
                }
            }
            // Data2 is null if the key is missing, even when the namespace exists.
            return new GenericResult<CustomNamespace, List<Pair<Guid, object>>>(myNamespace, null);
        }

        #region Guid

        /// <summary>
        /// Retrieves the first Guid value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default Guid value to return if the value is not found</param>
        /// <returns>The Guid value if found, otherwise the default value</returns>
        public static Guid GetGuid(string nameSpace, string key, Guid defaultValue = default(Guid))
        {
            // All typed getters go through GetValueEntries and LoadNamespace. The parsing in
            // GetValues above is not used by them.
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                // IsNullOrEmpty comes from the project's helpers. An existing key with no entries
                // returns the default.
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                // Only the first entry in list order is read. The list is in load order unless
                // SortValues has been called.
                var result = values.Data[0].ResolvedValue;
                // The unboxing cast requires the key's DataType to produce a Guid, which means
                // Guid or Relation. Any other resolved type throws InvalidCastException.
                return result.First ? (Guid) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all Guid values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of Guid values, empty if no values found</returns>
        public static Guid[] GetGuids(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                // A key whose entries all fail to parse gives an empty array, the same as a key
                // with no entries.
                if (values.Data.IsNullOrEmpty())
                    return new Guid[0];
                // Entries that fail to parse are dropped silently. For example, raw values "a1…",
                // "x" and "b2…" give two Guids.
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (Guid)c.Second).ToArray();
            }

            return Array.Empty<Guid>();
        }

        #endregion

        #region Integer

        /// <summary>
        /// Retrieves the first integer value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default integer value to return if the value is not found</param>
        /// <returns>The integer value if found, otherwise the default value</returns>
        public static int GetInteger(string nameSpace, string key, int defaultValue = 0)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // The stored type must be Integer. A LongInteger or Float value is boxed as long
                // or double, and unboxing it to int throws.
                return result.First ? (int)result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all integer values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of integer values, empty if no values found</returns>
        public static int[] GetIntegers(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new int[0];
                // Entries that fail to parse are dropped, so the array can be shorter than the
                // number of entries.
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (int)c.Second).ToArray();
            }

            return Array.Empty<int>();
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Retrieves the first DateTime value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default DateTime value to return if the value is not found</param>
        /// <returns>The DateTime value if found, otherwise the default value</returns>
        public static DateTime GetDateTime(string nameSpace, string key, DateTime defaultValue = default(DateTime))
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Only a DateTime data type yields a DateTime. Strings in other forms that the
                // invariant parser rejects fall back to the default.
                return result.First ? (DateTime) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves the first nullable DateTime value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>The nullable DateTime value if found, otherwise null</returns>
        public static DateTime? GetNDateTime(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return null;
                var result = values.Data[0].ResolvedValue;
                // This gives null both for a value that cannot be parsed and for a missing key, so
                // the two cases cannot be told apart.
                return result.First ? (DateTime?) result.Second : null;
            }

            return null;
        }

        /// <summary>
        /// Retrieves all DateTime values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of DateTime values, empty if no values found</returns>
        public static DateTime[] GetDateTimes(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new DateTime[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (DateTime)c.Second).ToArray();
            }

            return Array.Empty<DateTime>();
        }

        #endregion

        #region Long Integer

        /// <summary>
        /// Retrieves the first long integer value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default long value to return if the value is not found</param>
        /// <returns>The long value if found, otherwise the default value</returns>
        public static long GetLongInteger(string nameSpace, string key, long defaultValue = 0)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // The DataType must be LongInteger, because an Integer value is boxed as int and
                // unboxing it to long throws.
                return result.First ? (long) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all long integer values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of long values, empty if no values found</returns>
        public static long[] GetLongIntegers(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new long[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (long)c.Second).ToArray();
            }

            return Array.Empty<long>();
        }

        #endregion

        #region Float

        /// <summary>
        /// Retrieves the first floating-point value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default double value to return if the value is not found</param>
        /// <returns>The double value if found, otherwise the default value</returns>
        public static double GetFloat(string nameSpace, string key, double defaultValue = 0d)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // This needs the Float type. Decimal values are boxed as decimal and do not unbox
                // to double.
                return result.First ? (double) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all floating-point values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of double values, empty if no values found</returns>
        public static double[] GetFloats(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new double[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (double)c.Second).ToArray();
            }

            return Array.Empty<double>();
        }

        #endregion

        #region Relation

        /// <summary>
        /// Retrieves the first relation (Guid) value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default Guid value to return if the value is not found</param>
        /// <returns>The Guid relation value if found, otherwise the default value</returns>
        public static Guid GetRelation(string nameSpace, string key, Guid defaultValue = default(Guid))
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Same rule as GetGuid: the resolved value must be a Guid, so the type must be
                // Guid or Relation.
                return result.First ? (Guid) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all relation (Guid) values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of Guid relation values, empty if no values found</returns>
        public static Guid[] GetRelations(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new Guid[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (Guid)c.Second).ToArray();
            }

            return Array.Empty<Guid>();
        }

        #endregion

        #region String/Text

        /// <summary>
        /// Retrieves the first string value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default string value to return if the value is not found</param>
        /// <returns>The string value if found, otherwise the default value</returns>
        public static string GetString(string nameSpace, string key, string defaultValue = null)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // String and Text resolve to the raw text. Password resolves to the decrypted
                // text, so this cast also works for passwords. A null raw value resolves to null,
                // not to the default.
                return result.First ? (string) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all string values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of string values, empty if no values found</returns>
        public static string[] GetStrings(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return Array.Empty<string>();
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (string)c.Second).ToArray();
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Retrieves the first text value from the specified namespace and key. Same as GetString but more semantically clear for text content.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default string value to return if the value is not found</param>
        /// <returns>The text value if found, otherwise the default value</returns>
        public static string GetText(string nameSpace, string key, string defaultValue = null)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Same path as GetString.
                return result.First ? (string) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all text values from the specified namespace and key. Same as GetStrings but more semantically clear for text content.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of text values, empty if no values found</returns>
        public static string[] GetTexts(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return Array.Empty<string>();
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (string)c.Second).ToArray();
            }

            return Array.Empty<string>();
        }

        #endregion

        #region Boolean

        /// <summary>
        /// Retrieves the first boolean value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default boolean value to return if the value is not found</param>
        /// <returns>The boolean value if found, otherwise the default value</returns>
        public static bool GetBoolean(string nameSpace, string key, bool defaultValue = false)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Boolean and Bit both resolve to bool through the same parsing. For example, "1"
                // gives true.
                return result.First ? (bool) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all boolean values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of boolean values, empty if no values found</returns>
        public static bool[] GetBooleans(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return Array.Empty<bool>();
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (bool)c.Second).ToArray();
            }

            return Array.Empty<bool>();
        }

        #endregion

        #region Decimal

        /// <summary>
        /// Retrieves the first decimal value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default decimal value to return if the value is not found</param>
        /// <returns>The decimal value if found, otherwise the default value</returns>
        public static decimal GetDecimal(string nameSpace, string key, decimal defaultValue = 0m)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Decimal is parsed with NumberStyles.Any and the invariant culture. For example,
                // "1,234.5" gives 1234.5.
                return result.First ? (decimal) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all decimal values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of decimal values, empty if no values found</returns>
        public static decimal[] GetDecimals(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return Array.Empty<decimal>();
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (decimal)c.Second).ToArray();
            }

            return Array.Empty<decimal>();
        }

        #endregion

        #region Bit

        /// <summary>
        /// Retrieves the first bit value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default boolean value to return if the value is not found</param>
        /// <returns>The boolean value if found, otherwise the default value</returns>
        public static bool GetBit(string nameSpace, string key, bool defaultValue = false)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // Identical to GetBoolean, since Bit and Boolean resolve the same way.
                return result.First ? (bool) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all bit values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of boolean values representing bits, empty if no values found</returns>
        public static bool[] GetBits(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new bool[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (bool)c.Second).ToArray();
            }

            return new bool[0];
        }

        #endregion

        #region Color

        /// <summary>
        /// Retrieves the first color value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default Color value to return if the value is not found; transparent if null</param>
        /// <returns>The Color value if found, otherwise the default value</returns>
        public static Color GetColor(string nameSpace, string key, Color? defaultValue = null)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue.GetValueOrDefault(Color.Transparent);
                var result = values.Data[0].ResolvedValue;
                // The raw value must be in hex or ARGB-integer form, as described in
                // ResolvedValue.
                return result.First ? (Color) result.Second : defaultValue.GetValueOrDefault(Color.Transparent);
            }

            return defaultValue.GetValueOrDefault(Color.Transparent);
        }

        /// <summary>
        /// Retrieves all color values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of Color values, empty if no values found</returns>
        public static Color[] GetColors(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return new Color[0];
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (Color)c.Second).ToArray();
            }

            return new Color[0];
        }

        #endregion

        #region Password

        /// <summary>
        /// Retrieves the first password value from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <param name="defaultValue">The default string value to return if the value is not found</param>
        /// <returns>The decrypted password value if found, otherwise the default value</returns>
        public static string GetPassword(string nameSpace, string key, string defaultValue = null)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return defaultValue;
                var result = values.Data[0].ResolvedValue;
                // ResolvedValue decrypts the raw value, so this returns plain text. If decryption
                // fails, the entry counts as unresolved and the default is returned.
                return result.First ? (string) result.Second : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Retrieves all password values from the specified namespace and key.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The key to search for</param>
        /// <returns>An array of decrypted password values, empty if no values found</returns>
        public static string[] GetPasswords(string nameSpace, string key)
        {
            var values = GetValueEntries(nameSpace, key);
            if (values.Ok)
            {
                if (values.Data.IsNullOrEmpty())
                    return Array.Empty<string>();
                // Entries that cannot be decrypted, such as those stored as "" after a failed
                // encryption, are dropped.
                return values.Data.Select(a => a.ResolvedValue).Where(b => b.First).Select(c => (string)c.Second).ToArray();
            }

            return Array.Empty<string>();
        }

        #endregion

        #endregion

        #region Other

        /// <summary>
        /// Contains information about a relation between objects.
        /// </summary>
        public class RelationInfo
        {
            public string ClassName;
            public Guid ClassId;
            public Guid FragmentId;
            public Guid ObjectId;
            public Guid TypeId;
        }

        /// <summary>
        /// Contains mapping information between custom status values and standard status values.
        /// </summary>
        public class StatusMappingInfo
        {
            public Guid FragmentId;
            public string CustomStatusKey;
            public string CustomStatusName;
            public int? CustomStatusValue;
            public string StatusPickupName;
            public int? StatusValue;
        }

        /// <summary>
        /// Retrieves status mapping information by custom status key for the specified namespace.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="key">The custom status key to search for</param>
        /// <returns>A StatusMappingInfo object containing the mapping information, or null if not found</returns>
        public static StatusMappingInfo GetStatusMappingByKey(string nameSpace, string key)
        {
            // Both values are placed in quoted literals with their single quotes doubled.
            return GetStatusMapping($"T(MPLProjectSettings).Namespace = '{nameSpace.Replace("'", "''")}' AND CustomStatusKey = '{key.Replace("'", "''")}'");
        }

        /// <summary>
        /// Retrieves status mapping information by custom status value for the specified namespace.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="value">The custom status value to search for</param>
        /// <returns>A StatusMappingInfo object containing the mapping information, or null if not found</returns>
        public static StatusMappingInfo GetStatusMappingByCustomValue(string nameSpace, int value)
        {
            // The integer is placed in the filter unquoted, which is acceptable because an int
            // cannot contain quote characters.
            return GetStatusMapping($"T(MPLProjectSettings).Namespace = '{nameSpace.Replace("'", "''")}' AND CustomStatusValue = {value}");
        }

        /// <summary>
        /// Retrieves status mapping information by standard status value and optional pickup class name for the specified namespace.
        /// </summary>
        /// <param name="nameSpace">The namespace to search in</param>
        /// <param name="value">The standard status value to search for</param>
        /// <param name="pickupClassName">The optional pickup class name to filter by</param>
        /// <returns>A StatusMappingInfo object containing the mapping information, or null if not found</returns>
        public static StatusMappingInfo GetStatusMappingByStatusPickup(string nameSpace, int value, string pickupClassName = null)
        {
            var ands = new List<string>();
            ands.Add($"T(MPLProjectSettings).Namespace = '{nameSpace.Replace("'", "''")}'");
            ands.Add($"StatusValue = {value}");
            // A blank class name is left out of the filter, so that status value matches any
            // pickup.
            if (!string.IsNullOrWhiteSpace(pickupClassName))
                ands.Add($"StatusPickupName = '{pickupClassName.Replace("'", "''")}'");

            // For example, "T(MPLProjectSettings).Namespace = 'X' AND StatusValue = 3".
            return GetStatusMapping(string.Join(" AND ", ands));
        }

        private static StatusMappingInfo GetStatusMapping(string whereClause)
        {
            // The where clause is inserted as given. Callers must already have escaped any
            // literals in it.
            var tbl = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("MPLProjectSettingsStatusMapping"), "ID AS FragmentID,CustomStatusKey,CustomStatusName,CustomStatusValue,StatusPickupName,StatusValue", whereClause);
            StatusMappingInfo result = null;
            // Only the first row is used. With several matches, which one is first depends on the
            // order the query returns.
            foreach (DataRow row in tbl.Rows)
            {
                result = new StatusMappingInfo()
                {
                    CustomStatusKey = row.GetString("CustomStatusKey"),
                    CustomStatusName = row.GetString("CustomStatusName"),
                    CustomStatusValue = row.GetNInteger("CustomStatusValue"),
                    FragmentId = row.GetGuid("FragmentID"),
                    StatusPickupName = row.GetString("StatusPickupName"),
                    StatusValue = row.GetNInteger("StatusValue"),
                };
                break;
            }

            // Null means no mapping matched.
            return result;
        }

        private static string[] _workflowActivityDevelopment;

        /// <summary>
        /// Gets the names used for workflow activity development.
        /// </summary>
        public static string[] WorkflowActivityDevelopment
        {
            get
            {
                // Built on first access. The same array instance is returned every time, so a
                // change made by a caller is seen by all later callers.
                if (_workflowActivityDevelopment == null)
                {
                    _workflowActivityDevelopment = new[] { "CUST", "Evbetix" };
                }

                return _workflowActivityDevelopment;
            }
        }

        #endregion

        #region Value

        /// <summary>
        /// Represents a custom value definition with metadata and multiple value entries.
        /// </summary>
        public class CustomValue : ICustomValueFragment
        {
            /// <summary>
            /// Entries add themselves to this list through the CustomValueEntry constructor. It is
            /// internal so that only this file manages it.
            /// </summary>
            internal CustomValueEntryList _values = new CustomValueEntryList();

            /// <summary>
            /// Creates a new CustomValue instance.
            /// </summary>
            /// <param name="ns">The namespace this value belongs to</param>
            /// <param name="key">The key of this custom value</param>
            internal CustomValue(CustomNamespace ns, string key = null)
            {
                Namespace = ns;
                // A blank key leaves Key null. This lets NewCustomValue create a value whose key
                // is set later.
                if (!string.IsNullOrWhiteSpace(key))
                    Key = key;
            }

            /// <summary>
            /// Gets the namespace this value belongs to.
            /// </summary>
            internal CustomNamespace Namespace
            {
                get;
            }

            /// <summary>
            /// Gets or sets the data type of this custom value.
            /// </summary>
            [DisplayName("Data Type")]
            [Browsable(true)]
            public ValueDataType DataType
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets display hint for UI rendering.
            /// </summary>
            [DisplayName("Display Hint")]
            [Browsable(true)]
            public string DisplayHint
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the display value to show to users.
            /// </summary>
            [DisplayName("Display Value")]
            [Browsable(true)]
            public string DisplayValue
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets external key for mapping to external systems.
            /// </summary>
            [DisplayName("External Key")]
            [Browsable(true)]
            public string ExternalKey
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets format specification for value display.
            /// </summary>
            [DisplayName("Format")]
            [Browsable(true)]
            public string Format
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the identifier key for this value.
            /// </summary>
            [DisplayName("Key")]
            [Browsable(true)]
            public string Key
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the label for the key used in UI.
            /// </summary>
            [DisplayName("Key Label")]
            [Browsable(true)]
            public string KeyLabel
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the maximum allowed length for string values.
            /// </summary>
            [DisplayName("Length")]
            [Browsable(true)]
            public int? MaxLength
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets whether the value can be null.
            /// </summary>
            [DisplayName("Nullable")]
            [Browsable(true)]
            public bool Nullable
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets whether the value is read-only.
            /// </summary>
            [DisplayName("Read-only")]
            [Browsable(true)]
            public bool ReadOnly
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the related class name for relation-type values.
            /// </summary>
            [DisplayName("Relation Class")]
            [Browsable(true)]
            public string RelationClass
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the filter for relation-type values.
            /// </summary>
            [DisplayName("Relation filter")]
            [Browsable(true)]
            public string RelationFilter
            {
                get; set;
            }

            /// <summary>
            /// Gets or sets the sort order for display purposes.
            /// </summary>
            [DisplayName("Sort order")]
            [Browsable(true)]
            public int? SortOrder
            {
                // This is metadata from the first row of the key. Each entry carries its own
                // SortOrder as well.
                get; set;
            }

            /// <summary>
            /// Gets or sets the raw string value as stored in the database.
            /// </summary>
            [DisplayName("Raw Value")]
            [Browsable(true)]
            public string Value
            {
                // LoadNamespace never fills this property. The database values live in the
                // entries.
                get; set;
            }

            /// <summary>
            /// Copies all metadata from this CustomValue to a target ICustomValueFragment.
            /// </summary>
            /// <param name="target">The target fragment to copy data to</param>
            public void CopyDataTo(ICustomValueFragment target)
            {
                target.DataType = DataType;
                target.Key = Key;
                target.KeyLabel = KeyLabel;
                target.MaxLength = MaxLength;
                target.Nullable = Nullable;
                target.ReadOnly = ReadOnly;
                target.SortOrder = SortOrder;
                target.RelationClass = RelationClass;
                target.RelationFilter = RelationFilter;
                target.DisplayValue = DisplayValue;
                target.DisplayHint = DisplayHint;
                target.Value = Value;
                target.Format = Format;
                target.ExternalKey = ExternalKey;
            }

            /// <summary>
            /// Gets all value entries associated with this custom value.
            /// </summary>
            [DisplayName("Values")]
            [Browsable(true)]
            public CustomValueEntry[] Values
            {
                // A copy is returned, so changes to the array do not change the list.
                get => _values.ToArray();
            }

            /// <summary>
            /// Sorts the value entries by their sort order.
            /// </summary>
            public void SortValues()
            {
                // Sorts the list in place by ascending SortOrder. After this, the typed getters
                // read the entry with the lowest sort order first.
                _values.Sort((a, b) => a.SortOrder.CompareTo(b.SortOrder));
            }

            /// <summary>
            /// Returns a string representation of this custom value.
            /// </summary>
            /// <returns>A string containing the namespace and key</returns>
            public override string ToString()
            {
                // The "?" stands in when no namespace is attached.
                return (Namespace?.Name ?? "?") + "." + Key;
            }
        }

        /// <summary>
        /// Represents a custom value fragment stored in the database with data row access.
        /// </summary>
        public class CustomValueFragment : ICustomValueFragment
        {
            /// <summary>
            /// All properties read and write this row directly. Changes stay in memory until the
            /// owner of the row saves it.
            /// </summary>
            private DataRow _dataRow;

            /// <summary>
            /// Creates a new CustomValueFragment instance.
            /// </summary>
            /// <param name="dataRow">The data row containing the fragment data</param>
            public CustomValueFragment(DataRow dataRow)
            {
                _dataRow = dataRow;
            }

            /// <summary>
            /// Gets the underlying data row containing the fragment data.
            /// </summary>
            public DataRow Data
            {
                get => _dataRow;
            }

            /// <summary>
            /// Gets the unique fragment ID.
            /// </summary>
            public Guid FragmentID
            {
                get => _dataRow.GetGuid("ID");
            }

            /// <summary>
            /// Gets or sets the data type for this fragment.
            /// </summary>
            public ValueDataType DataType
            {
                get => (ValueDataType) _dataRow.GetInteger("DataType");
                set
                {
                    // The enum is stored as its numeric value in the DataType column.
                    _dataRow.SetValue("DataType", value);
                }
            }

            /// <summary>
            /// Gets or sets the key identifier for this fragment.
            /// </summary>
            public string Key
            {
                get => _dataRow.GetString("Key");
                set
                {
                    _dataRow.SetValue("Key", value);
                }
            }

            /// <summary>
            /// Gets or sets the label for this fragment's key.
            /// </summary>
            public string KeyLabel
            {
                get => _dataRow.GetString("KeyLabel");
                set
                {
                    _dataRow.SetValue("KeyLabel", value);
                }
            }

            /// <summary>
            /// Gets or sets the maximum allowed length.
            /// </summary>
            public int? MaxLength
            {
                get => _dataRow.GetNInteger("MaxLength");
                set
                {
                    _dataRow.SetValue("MaxLength", value);
                }
            }

            /// <summary>
            /// Gets or sets whether this fragment can contain null values.
            /// </summary>
            public bool Nullable
            {
                get => _dataRow.GetBool("Nullable");
                set
                {
                    // Booleans are stored as 1 or 0.
                    _dataRow.SetValue("Nullable", value ? 1 : 0);
                }
            }

            /// <summary>
            /// Gets or sets whether this fragment is read-only.
            /// </summary>
            public bool ReadOnly
            {
                get => _dataRow.GetBool("ReadOnly");
                set
                {
                    _dataRow.SetValue("ReadOnly", value ? 1 : 0);
                }
            }

            /// <summary>
            /// Gets or sets the sort order for display.
            /// </summary>
            public int? SortOrder
            {
                get => _dataRow.GetNInteger("SortOrder");
                set
                {
                    _dataRow.SetValue("SortOrder", value);
                }
            }

            /// <summary>
            /// Gets or sets the display value text.
            /// </summary>
            public string DisplayValue
            {
                get => _dataRow.GetString("DisplayValue");
                set
                {
                    // Display text is shortened to 200 characters by EllipseString before it is
                    // stored. A null value depends on how EllipseString handles null.
                    _dataRow.SetValue("DisplayValue", value.EllipseString(200));
                }
            }

            /// <summary>
            /// Gets or sets display hint for UI rendering.
            /// </summary>
            public string DisplayHint
            {
                // DisplayHint, Format and ExternalKey are optional columns. If a column is absent,
                // reading it gives null and writing it does nothing.
                get => _dataRow.Table.Columns.Contains("DisplayHint") ? _dataRow.GetString("DisplayHint") : null;
                set
                {
                    if (_dataRow.Table.Columns.Contains("DisplayHint"))
                        _dataRow.SetValue("DisplayHint", value);
                }
            }

            /// <summary>
            /// Gets or sets the related class name for relation types.
            /// </summary>
            public string RelationClass
            {
                get => _dataRow.GetString("RelationClass");
                set
                {
                    _dataRow.SetValue("RelationClass", value);
                }
            }

            /// <summary>
            /// Gets or sets the filter for relation types.
            /// </summary>
            public string RelationFilter
            {
                get => _dataRow.GetString("RelationFilter");
                set
                {
                    _dataRow.SetValue("RelationFilter", value);
                }
            }

            /// <summary>
            /// Gets or sets the raw string value.
            /// </summary>
            public string Value
            {
                get => _dataRow.GetString("Value");
                set
                {
                    _dataRow.SetValue("Value", value);
                }
            }

            /// <summary>
            /// Gets or sets the format specification.
            /// </summary>
            public string Format
            {
                get => _dataRow.Table.Columns.Contains("Format") ? _dataRow.GetString("Format") : null;
                set
                {
                    if (_dataRow.Table.Columns.Contains("Format"))
                        _dataRow.SetValue("Format", value);
                }
            }

            /// <summary>
            /// Gets or sets the external key for mapping to external systems.
            /// </summary>
            public string ExternalKey
            {
                get => _dataRow.Table.Columns.Contains("ExternalKey") ? _dataRow.GetString("ExternalKey") : null;
                set
                {
                    if (_dataRow.Table.Columns.Contains("ExternalKey"))
                        _dataRow.SetValue("ExternalKey", value);
                }
            }

            /// <summary>
            /// Copies all metadata from this fragment to a target ICustomValueFragment.
            /// </summary>
            /// <param name="target">The target fragment to copy data to</param>
            public void CopyDataTo(ICustomValueFragment target)
            {
                target.DataType = DataType;
                target.Key = Key;
                target.KeyLabel = KeyLabel;
                target.MaxLength = MaxLength;
                target.Nullable = Nullable;
                target.ReadOnly = ReadOnly;
                target.SortOrder = SortOrder;
                target.RelationClass = RelationClass;
                target.RelationFilter = RelationFilter;
                target.DisplayValue = DisplayValue;
                target.DisplayHint = DisplayHint;
                target.Value = Value;
                target.Format = Format;
                target.ExternalKey = ExternalKey;
            }
        }

        /// <summary>
        /// Represents an individual value entry within a custom value with resolution capabilities.
        /// </summary>
        public class CustomValueEntry
        {
            /// <summary>
            /// Gets whether the raw value has already been resolved.
            /// </summary>
            public bool Resolved { get; private set; } = false;

            /// <summary>
            /// This holds the last successful parse. It is valid only while Resolved is true.
            /// </summary>
            private object _resolvedValue = null;
            /// <summary>
            /// Creates a new CustomValueEntry instance and adds it to the parent's value list.
            /// </summary>
            /// <param name="parent">The parent custom value this entry belongs to</param>
            /// <param name="addToParent">Not evaluated; the entry is always added to the parent's value list</param>
            internal CustomValueEntry(CustomValue parent, bool addToParent = true)
            {
                Parent = parent;
                // Every entry is placed in its parent's list at creation time, so creating an
                // entry has the side effect of attaching it.
                parent._values.Add(this);
            }
            public CustomValue Parent
            {
                get;
            }
            private string _rawValue;

            /// <summary>
            /// Gets the unique fragment ID for this entry.
            /// </summary>
            [DisplayName("Fragment-ID")]
            [Browsable(true)]
            public Guid FragmentID
            {
                get;
                internal set;
            }

            /// <summary>
            /// Gets or sets the raw string value as stored in the database.
            /// </summary>
            [DisplayName("Raw Value")]
            [Browsable(true)]
            public string RawValue
            {
                get
                {
                    return _rawValue;
                }
                set
                {
                    _rawValue = value;
                    // A new raw value clears the cached parse, so it is parsed again on the next
                    // read.
                    Resolved = false;
                }
            }

            /// <summary>
            /// Gets the displayed value text for this entry.
            /// </summary>
            [DisplayName("Displayed value")]
            [Browsable(true)]
            public string DisplayValue
            {
                get;
                internal set;
            }

            /// <summary>
            /// Gets the sort order for this entry.
            /// </summary>
            [DisplayName("Sort order")]
            [Browsable(true)]
            public int SortOrder
            {
                get;
                internal set;
            }

            /// <summary>
            /// Gets the resolved value by parsing the raw value according to the parent's data type.
            /// </summary>
            /// <returns>A Pair containing the resolution status and the resolved value</returns>
            public Pair<bool, object> ResolvedValue
            {
                get
                {
                    // The parse result is cached only on success. A failed parse runs again on
                    // every read.
                    if (!Resolved)
                    {
                        // Parent.DataType decides how the value is parsed. Changing the data type
                        // after a successful parse has no effect until RawValue is set again.
                        switch (Parent.DataType)
                        {
                            case ValueDataType.String:
                            case ValueDataType.Text:
                                // A null raw value still counts as resolved, and the result is
                                // null.
                                _resolvedValue = RawValue;
                                Resolved = true;
                                break;
                            case ValueDataType.Guid:
                            case ValueDataType.Relation:
                                if (Guid.TryParse(RawValue, out var guidValue))
                                {
                                    _resolvedValue = guidValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.Integer:
                                if (int.TryParse(RawValue, out var intValue))
                                {
                                    _resolvedValue = intValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.LongInteger:
                                if (long.TryParse(RawValue, out var longValue))
                                {
                                    _resolvedValue = longValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.DateTime:
                                // Same rules as the writer: invariant culture, and AssumeLocal for
                                // strings without a time zone.
                                if (DateTime.TryParse(RawValue, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var dateValue))
                                {
                                    _resolvedValue = dateValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.Float:
                                if (double.TryParse(RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var floatValue))
                                {
                                    _resolvedValue = floatValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.Boolean:
                            case ValueDataType.Bit:
                                // For example, "True" gives true directly, "1" gives true through
                                // the integer fallback, "0" gives false, and "yes" does not
                                // resolve.
                                if (bool.TryParse(RawValue, out var boolValue))
                                {
                                    _resolvedValue = boolValue;
                                    Resolved = true;
                                }
                                else
                                {
                                    if (int.TryParse(RawValue, out var nValue))
                                    {
                                        _resolvedValue = nValue > 0;
                                        Resolved = true;
                                    }
                                }
                                break;
                            case ValueDataType.Decimal:
                                if (decimal.TryParse(RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var decimalValue))
                                {
                                    _resolvedValue = decimalValue;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.Blob:
                            case ValueDataType.Binary:
                                // Blob and Binary values never resolve, so the getters return
                                // defaults for them.
                                break;
                            case ValueDataType.Color:
                                // A null raw value makes StartsWith throw here.
                                var colorResult = RawValue.ParseColor(new[] { "#", "0x" }.Any(a => RawValue.StartsWith(a)) ? ColorFormat.Hex : ColorFormat.Int);
                                if (colorResult.Ok)
                                {
                                    _resolvedValue = colorResult.Data;
                                    Resolved = true;
                                }
                                break;
                            case ValueDataType.Password:
                                // This decrypts with the same machine scope that SetValue used to
                                // encrypt. A value encrypted on another machine does not resolve.
                                var pwResult = Encryptor.DecryptString(RawValue, DataProtectionScope.LocalMachine);
                                if (pwResult.Ok)
                                {
                                    _resolvedValue = pwResult.Data;
                                    Resolved = true;
                                }
                                break;
                        }
                    }

                    // MailAddress, Version, Url, Timespan, PhoneNumber and IpAddress have no case
                    // above, so they always report false here.
                    return new Pair<bool, object>(Resolved, _resolvedValue);
                }
            }
        }

        /// <summary>
        /// Represents a list of custom value entries.
        /// </summary>
        public class CustomValueEntryList : List<CustomValueEntry>
        {
            public CustomValueEntryList()
            {

            }

            /// <summary>
            /// The new list holds the same entry objects as the source.
            /// </summary>
            public CustomValueEntryList(IEnumerable<CustomValueEntry> list) : base(list)
            {

            }

            public CustomValueEntryList(params CustomValueEntry[] list) : base(list)
            {

            }
        }

        /// <summary>
        /// Represents an interface for custom value fragments with data type and metadata information.
        /// </summary>
        public interface ICustomValueFragment
        {
            /// <summary>
            /// Gets or sets the data type of the custom value.
            /// </summary>
            ValueDataType DataType { get; set; }

            /// <summary>
            /// Gets or sets the key identifier for the custom value.
            /// </summary>
            string Key { get; set; }

            /// <summary>
            /// Gets or sets the label for the custom value key.
            /// </summary>
            string KeyLabel { get; set; }

            /// <summary>
            /// Gets or sets the external key for mapping to external systems.
            /// </summary>
            string ExternalKey { get; set; }

            /// <summary>
            /// Gets or sets whether the value can be null.
            /// </summary>
            bool Nullable { get; set; }

            /// <summary>
            /// Gets or sets whether the value is read-only.
            /// </summary>
            bool ReadOnly { get; set; }

            /// <summary>
            /// Gets or sets the maximum allowed length for string values.
            /// </summary>
            int? MaxLength { get; set; }

            /// <summary>
            /// Gets or sets the sort order for display.
            /// </summary>
            int? SortOrder { get; set; }

            /// <summary>
            /// Gets or sets the display value text.
            /// </summary>
            string DisplayValue { get; set; }

            /// <summary>
            /// Gets or sets display hint for UI rendering.
            /// </summary>
            string DisplayHint { get; set; }

            /// <summary>
            /// Gets or sets the related class name for relation types.
            /// </summary>
            string RelationClass { get; set; }

            /// <summary>
            /// Gets or sets the filter for relation types.
            /// </summary>
            string RelationFilter { get; set; }

            /// <summary>
            /// Gets or sets the format specification.
            /// </summary>
            string Format { get; set; }

            /// <summary>
            /// Gets or sets the raw string value.
            /// </summary>
            string Value { get; set; }

            /// <summary>
            /// Copies all metadata from this instance to a target ICustomValueFragment.
            /// </summary>
            /// <param name="target">The target fragment to copy data to</param>
            void CopyDataTo(ICustomValueFragment target);
        }

        /// <summary>
        /// Defines the data type options for custom values.
        /// </summary>
        public enum ValueDataType
        {
            /// <summary>String value</summary>
            String,
            /// <summary>GUID value</summary>
            [Description("GUID")]
            Guid,
            /// <summary>Integer value</summary>
            Integer,
            /// <summary>DateTime value</summary>
            DateTime,
            /// <summary>Long Integer value</summary>
            [Description("Long Integer")]
            LongInteger,
            /// <summary>Float/Double value</summary>
            Float,
            /// <summary>Blob value</summary>
            Blob,
            /// <summary>Relation value</summary>
            Relation,
            /// <summary>Text value</summary>
            Text,
            /// <summary>Boolean value</summary>
            Boolean,
            /// <summary>Decimal value</summary>
            Decimal,
            /// <summary>Bit value</summary>
            Bit = 12,
            /// <summary>Binary value</summary>
            Binary = 13,
            /// <summary>Email address</summary>
            [Description("Mail Address")]
            MailAddress = 14,
            /// <summary>Version value</summary>
            Version = 15,
            /// <summary>URL value</summary>
            [Description("URL")]
            Url = 16,
            /// <summary>Color value</summary>
            Color = 17,
            /// <summary>Time span value</summary>
            Timespan = 18,
            /// <summary>Phone number</summary>
            [Description("Phone Number")]
            PhoneNumber = 19,
            /// <summary>Password value</summary>
            Password = 20,
            /// <summary>IP address</summary>
            [Description("IP Address")]
            IpAddress = 21,
        }

        #endregion
    }
}
