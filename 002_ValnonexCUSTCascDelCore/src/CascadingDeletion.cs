/*
 * Collects the objects and fragments that must go along with a set of starting objects, then
 * deletes them in batched transactions. A GetDeletionItems overload seeds the shared
 * _deletionItems list with the requested items. When recursion is asked for and the deletion rule
 * class exists in the schema, AppendDeletionItems applies the configured rules, adds each
 * reachable unprotected object or fragment, and recurses on the typed items it added. Display
 * names can then be filled in from class or type display expressions. DeleteObjects chains
 * collection, an optional ObjectCollectionComplete veto and PerformDeletion, which deletes in
 * reverse order of discovery and reports through events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.BizLayer.Services.Events;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;
using talnerex.SPS.DataLayer.Transaction;
using Valnonex.CUSTCascDel.Core.CL.Queries;
using Valnonex.CUSTUtility.Core;

namespace Valnonex.CUSTCascDel.Core
{
    /// <summary>
    /// Class that allows deletion of object relations based on a configuration table
    /// </summary>
    [Serializable]
    public class CascadingDeletion
    {
        #region Events + Constructor

        /// <summary>
        /// Raised with a null sender for each item, inside the batch transaction and just before
        /// that item is deleted.
        /// </summary>
        public event EventHandler<DeletionEventArgs> ObjectBeforeDeletion;
        /// <summary>
        /// Raised for every item of a batch after the batch commits or fails. With subscribers, a
        /// failed batch is reported here and deletion moves on to the next batch; without them the
        /// exception is rethrown.
        /// </summary>
        public event EventHandler<DeletionEventArgs> ObjectAfterDeletion;
        /// <summary>
        /// Raised after collection by the DeleteObjects overloads. With a handler, PerformDeletion
        /// runs only if it sets Proceed; with no handler, deletion always proceeds.
        /// </summary>
        public event EventHandler<ObjectCollectionEventArgs> ObjectCollectionComplete;
        /// <summary>
        /// Raised once after all batches were processed; a rethrown batch exception means it is
        /// never raised.
        /// </summary>
        public event EventHandler<EventArgs> DeletionFinished;

        /// <summary>
        /// Raised when the stored files of a committed batch could not be listed or deleted; the
        /// database deletion is not undone.
        /// </summary>
        public event EventHandler<FileErrorEventArgs> FileDeletionError;

        public CascadingDeletion() : this(false, null) { }

        public CascadingDeletion(bool loadDisplayStrings) : this(loadDisplayStrings, null) { }

        public CascadingDeletion(string storageConnectString) : this(false, storageConnectString) { }

        /// <summary>
        /// A non-blank StorageConnectString makes PerformDeletion also remove stored files of
        /// deleted objects.
        /// </summary>
        public CascadingDeletion(bool loadDisplayStrings, string storageConnectString)
        {
            LoadDisplayStrings = loadDisplayStrings;
            StorageConnectString = storageConnectString.ToNullIfWhitespace();
        }

        public class ObjectCollectionEventArgs : EventArgs
        {
            public ObjectCollectionEventArgs(IEnumerable<ObjectCollectionItem> objectCollection)
            {
                // Copying into a new list means handlers that add or remove entries do not change
                // the list PerformDeletion works on, though the item instances themselves are
                // shared.
                ObjectCollection = new List<ObjectCollectionItem>(objectCollection);
            }

            public List<ObjectCollectionItem> ObjectCollection { get; }
            /// <summary>
            /// Defaults to false, so a subscribed handler must set it to true or nothing is
            /// deleted.
            /// </summary>
            public bool Proceed;
        }

        public class FileErrorEventArgs : EventArgs
        {
            /// <summary>
            /// DeleteObjects fills FileFolders with the IDs, as strings, of the objects whose files
            /// were affected.
            /// </summary>
            public FileErrorEventArgs(string message, Exception exception, params string[] fileFolders)
            {
                FileFolders = fileFolders;
                Exception = exception;
                Message = message;
            }

            public string Message { get; private set; }
            public string[] FileFolders { get; private set; }
            public Exception Exception { get; private set; }
        }

        public class ObjectEventArgs : EventArgs
        {
            public ObjectEventArgs(Guid typeID, Guid objectID, Guid fragmentID, string message = null, bool error = false)
            {
                TypeID = typeID;
                ObjectID = objectID;
                FragmentID = fragmentID;
                Message = message;
                Error = error;
            }

            public Guid TypeID { get; private set; }
            public Guid ObjectID { get; private set; }
            public Guid FragmentID { get; private set; }

            public bool Error { get; private set; }
            public string Message { get; private set; }
        }

        public class DeletionEventArgs : EventArgs
        {
            /// <summary>
            /// Snapshot of one collected item handed to the before and after deletion events.
            /// </summary>
            public DeletionEventArgs(ObjectCollectionItem item, string message = null, Exception exception = null)
            {
                TypeID = item.TypeID;
                TypeName = item.TypeName;
                TypeDisplayName = item.TypeDisplayName;

                ClassID = item.ClassID;
                ClassName = item.ClassName;
                ClassDisplayName = item.ClassDisplayName;

                ObjectID = item.ObjectID;
                FragmentID = item.FragmentID;

                IsFragment = item.IsFragment;
                Message = message;

                Exception = exception;
            }

            public Guid TypeID { get; private set; }
            public string TypeName { get; private set; }
            public string TypeDisplayName { get; private set; }

            public Guid ClassID { get; private set; }
            public string ClassName { get; private set; }
            public string ClassDisplayName { get; private set; }

            public Guid ObjectID { get; private set; }
            public Guid FragmentID { get; private set; }
            public string DisplayName { get; private set; }
            /// <summary>
            /// Whole objects and typed fragments are identified by object ID; pure fragments have
            /// no object ID and fall back to their fragment ID.
            /// </summary>
            public Guid Key => ObjectID != Guid.Empty ? ObjectID : FragmentID;

            public bool IsFragment { get; private set; }

            public string Message { get; private set; }
            public Exception Exception { get; private set; }

            /// <summary>
            /// Returns an empty string when no exception is attached. Otherwise it joins the
            /// message, the type, either the class plus fragment ID or the object ID, and the
            /// exception text using the given separator.
            /// </summary>
            public string FullErrorMessage(string separator)
            {
                return Exception == null ? "" : Message + separator +
                        "Type " + Strings.Coalesce(TypeDisplayName, TypeName, TypeID.ToString()) + ", " +
                        (IsFragment ? "Class " + Strings.Coalesce(ClassDisplayName, ClassName, ClassID.ToString()) + ", Fragment-ID " + FragmentID.ToString() : ", Object-ID " + ObjectID.ToString()) +
                        separator + Exception.AllText();
            }
        }

        #endregion

        #region Classes

        /// <summary>
        /// Result of the last GetDeletionItems call. Each collection overload replaces it, and
        /// PerformDeletion, GetFixedList and ItemCount read it.
        /// </summary>
        private List<ObjectCollectionItem> _deletionItems = new List<ObjectCollectionItem>();

        public int ItemCount => _deletionItems.Count;

        /// <summary>
        /// Load display strings (object / class name) after deletion items have been collected
        /// </summary>
        public bool LoadDisplayStrings { get; set; }
        /// <summary>
        /// Groups collected items of one type for display, taking the type ID and names from the
        /// first item added.
        /// </summary>
        public class FixedListItem
        {
            public Guid TypeID;
            public string TypeName;
            public string TypeDisplayName;

            public List<ObjectCollectionItem> Objects = new List<ObjectCollectionItem>();

            internal FixedListItem(ObjectCollectionItem item)
            {
                TypeID = item.TypeID;
                TypeName = item.TypeName;
                TypeDisplayName = item.TypeDisplayName;
                Objects.Add(item);
            }

            internal void AddItem(ObjectCollectionItem item)
            {
                Objects.Add(item);
            }

            public override string ToString()
            {
                return TypeName + " (" + Objects.Count + ")";
            }
        }
        #endregion

        public string StorageConnectString { get; set; }

        #region Change Document Data

        /// <summary>
        /// Deletes one object with delete events sent and display strings not loaded.
        /// </summary>
        public void DeleteObject(SPSObject spsObject, bool recursive) { DeleteObjects(spsObject.TypeID, recursive, spsObject.ObjectID); }

        public void DeleteObject(SPSObject spsObject, bool recursive, bool sendEvent) { DeleteObjects(spsObject.TypeID, recursive, sendEvent, false, spsObject.ObjectID); }

        public void DeleteObject(SPSObject spsObject, bool recursive, bool sendEvent, bool loadDisplayStrings) { DeleteObjects(spsObject.TypeID, recursive, sendEvent, loadDisplayStrings, spsObject.ObjectID); }

        public void DeleteObjects(Guid spsObjectTypeID, bool recursive, params Guid[] spsObjectObjectIDs) { DeleteObjects(spsObjectTypeID, recursive, sendEvent: true, loadDisplayStrings: false, spsObjectObjectIDs: spsObjectObjectIDs); }

        public void DeleteObjects(Guid spsObjectTypeID, bool recursive, bool loadDisplayStrings, params Guid[] spsObjectObjectIDs) { DeleteObjects(spsObjectTypeID, recursive, true, loadDisplayStrings, spsObjectObjectIDs); }

        public void DeleteObjects(Guid spsObjectTypeID, bool recursive, bool sendEvent, bool loadDisplayStrings, params Guid[] spsObjectObjectIDs)
        {
            // LoadDisplayStrings is overwritten here, so a value set in the constructor does not
            // apply to this call.
            LoadDisplayStrings = loadDisplayStrings;
            GetDeletionItems(spsObjectTypeID, recursive, spsObjectObjectIDs);
            bool proceed = true;
            if (ObjectCollectionComplete != null)
            {
                var args = new ObjectCollectionEventArgs(_deletionItems);
                ObjectCollectionComplete(null, args);
                proceed = args.Proceed;
            }
            if (proceed) PerformDeletion(sendEvent);
        }

        /// <summary>
        /// Same flow as the overload above, for objects of several types given as type ID mapped to
        /// object IDs.
        /// </summary>
        public void DeleteObjects(Dictionary<Guid, List<Guid>> groupedList, bool recursive, bool sendEvent, bool loadDisplayStrings)
        {
            LoadDisplayStrings = loadDisplayStrings;
            GetDeletionItems(groupedList, recursive);
            bool proceed = true;
            if (ObjectCollectionComplete != null)
            {
                var args = new ObjectCollectionEventArgs(_deletionItems);
                ObjectCollectionComplete(null, args);
                proceed = args.Proceed;
            }
            if (proceed) PerformDeletion(sendEvent);
        }

        #endregion

        #region Get Deletion Data

        public List<ObjectCollectionItem> GetDeletionItems(SPSObject spsObject, bool recursive) { return GetDeletionItems(spsObject.TypeID, recursive, spsObject.ObjectID); }

        public List<ObjectCollectionItem> GetDeletionItems(Guid spsObjectTypeID, bool recursive, params Guid[] spsObjectObjectIDs)
        {
            // Seeds the list with the requested objects before rule expansion, so the starting
            // objects stay in the result and later duplicate checks see them.
            _deletionItems = spsObjectObjectIDs.Select(id => new ObjectCollectionItem { ObjectID = id, TypeID = spsObjectTypeID }).ToList();
            // If recursive but CascDel not installed, do nothing

            if (recursive && SPSDataEngineSchemaReader.ClassExists("CUSTM42DeletionClassBase")) 
                AppendDeletionItems(spsObjectTypeID, true, spsObjectObjectIDs);

            // Display strings are loaded after recursion, so appended items get names too.
            if (LoadDisplayStrings) AssignItemData();

            return _deletionItems;
        }

        /// <summary>
        /// Each entry maps a type ID to object IDs. All groups are seeded before any recursion, so
        /// no group appends an item another group already lists.
        /// </summary>
        public List<ObjectCollectionItem> GetDeletionItems(Dictionary<Guid, List<Guid>> groupedList, bool recursive)
        {
            _deletionItems = new List<ObjectCollectionItem>();
            foreach (var group in groupedList)
                _deletionItems.AddRange(group.Value.Select(i => new ObjectCollectionItem { TypeID = group.Key, ObjectID = i }));

            if (recursive && SPSDataEngineSchemaReader.ClassExists("CUSTM42DeletionClassBase"))    
                foreach (var group in groupedList) AppendDeletionItems(group.Key, true, group.Value.ToArray());

            if (LoadDisplayStrings) AssignItemData();

            return _deletionItems;
        }

        /// <summary>
        /// Adds the given item instances themselves, keeping their class and fragment data;
        /// recursion uses only their object IDs.
        /// </summary>
        public List<ObjectCollectionItem> GetDeletionItems(Dictionary<Guid, ObjectCollectionItemList> groupedList, bool recursive)
        {
            _deletionItems = new List<ObjectCollectionItem>();
            foreach (var keyValue in groupedList)
                _deletionItems.AddRange(keyValue.Value);

            if (recursive && SPSDataEngineSchemaReader.ClassExists("CUSTM42DeletionClassBase"))
                foreach (var group in groupedList) AppendDeletionItems(group.Key, true, group.Value.Select(a => a.ObjectID).ToArray());

            if (LoadDisplayStrings) AssignItemData();

            return _deletionItems;
        }

        /// <summary>
        /// Builds new items from the base entries, copying object, class and fragment IDs and using
        /// the dictionary key as type.
        /// </summary>
        public List<ObjectCollectionItem> GetDeletionItems(Dictionary<Guid, List<ObjectCollectionBase>> groupedList, bool recursive)
        {
            _deletionItems = new List<ObjectCollectionItem>();
            foreach (var group in groupedList)
                _deletionItems.AddRange(group.Value.Select(i => new ObjectCollectionItem { TypeID = group.Key, ObjectID = i.ObjectID, ClassName = i.ClassName, ClassID = i.ClassID, FragmentID = i.FragmentID }));

            if (recursive && SPSDataEngineSchemaReader.ClassExists("CUSTM42DeletionClassBase"))
                foreach (var group in groupedList) AppendDeletionItems(group.Key, true, group.Value.Select(a => a.ObjectID).ToArray());

            if (LoadDisplayStrings) AssignItemData();

            return _deletionItems;
        }

        /// <summary>
        /// Assigns display names for objects / fragments based on the class expression
        /// </summary>
        private void AssignItemData()
        {
            // Groups come from GetTypedItems. Items without a type ID are named per class from
            // their fragment ID; all others are named per type from their object ID, even typed
            // items marked IsFragment.
            var lookupItems = GetTypedItems(_deletionItems);
            foreach (var keyValue in lookupItems)
            {
                if (keyValue.Key.First)
                {
                    // Fragment branch: one report per class evaluates the class display expression
                    // for all fragment IDs of the group in a single IN query.
                    var objClass = SPSDataEngineSchemaReader.ObjectClasses[keyValue.Key.Second];
                    string clsExpression = objClass.GetClassDisplayExpression(false, false);
                    if (string.IsNullOrEmpty(clsExpression))
                    {
                        foreach (var obj in keyValue.Value)
                            obj.DisplayName = obj.ClassDisplayName + " " + obj.FragmentID;
                    }
                    else
                    {
                        string ids = Strings.JoinQuoted(",", "'", keyValue.Value.ConvertAll(i => i.FragmentID));
                        string selectList = "[ID],(" + clsExpression + ") AS [DisplayExpression]";

                        var req = new FragmentRequestReport(SPSDataEngineSchemaReader.ClassGetIDFromName(objClass.Name), selectList) { Where = "[ID] IN (" + ids + ")" };
                        req.Load();
                        var resultTable = req.DataSet.Tables[0];
                        // Rows whose expression is NULL store null, so the fallback below applies
                        // to them.
                        var displayNames = new Dictionary<Guid, string>();

                        foreach (DataRow row in resultTable.Rows)
                        {
                            var id = (Guid)row["ID"];
                            displayNames[id] = row.IsNull("DisplayExpression") ? null : row["DisplayExpression"].ToString();
                        }

                        foreach (var obj in keyValue.Value)
                        {
                            obj.DisplayName = displayNames[obj.FragmentID] ?? obj.ClassDisplayName + " " + obj.FragmentID;
                        }
                    }
                }
                else
                {
                    // Type branch also fills TypeName and TypeDisplayName, which seeded items do
                    // not carry.
                    var objType = SPSDataEngineSchemaReader.ObjectTypes[keyValue.Key.Second];
                    string typeExpression = objType.GetTypeDisplayExpression(false);
                    if (string.IsNullOrEmpty(typeExpression))
                    {
                        foreach (var obj in keyValue.Value)
                        {
                            obj.TypeName = objType.Name;
                            obj.TypeDisplayName = objType.DisplayName;

                            obj.DisplayName = objType.DisplayName + " " + obj.ObjectID;
                        }
                    }
                    else
                    {
                        // Get Names from database
                        string ids = Strings.JoinQuoted(",", "'", keyValue.Value.ConvertAll(i => i.ObjectID));
                        string selectList = "[ID],(" + typeExpression + ") AS [DisplayExpression]";

                        // The query runs on the type's base data definition; both the IN list and
                        // the lookup below use object IDs.
                        var req = new FragmentRequestReport(objType.BaseDataDefinition.ID, selectList) { Where = "[ID] IN (" + ids + ")" };
                        req.Load();
                        var resultTable = req.DataSet.Tables[0];
                        var displayNames = new Dictionary<Guid, string>();

                        foreach (DataRow row in resultTable.Rows)
                        {
                            var id = (Guid)row["ID"];
                            displayNames[id] = row.IsNull("DisplayExpression") ? null : row["DisplayExpression"].ToString();
                        }

                        foreach (var obj in keyValue.Value)
                        {
                            obj.TypeName = objType.Name;
                            obj.TypeDisplayName = objType.DisplayName;

                            obj.DisplayName = displayNames[obj.ObjectID] ?? (objType.DisplayName + " " + obj.ObjectID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any deletion rule matches the type and its related classes. It uses the
        /// same DeletionQuery as AppendDeletionItems, but without Distinct.
        /// </summary>
        public static bool Exists(Guid spsTypeID)
        {
            var objType = SPSDataEngineSchemaReader.ObjectTypes[spsTypeID];
            // Select from Deletion class where sourceType enum is in Relation types of SPSObject.

            var srcClass = objType.RelatedClasses.Select(cls => cls.Name).ToList();
            var deletionQuery = new DeletionQuery(Strings.JoinQuoted(",", "'", srcClass), objType.Name);
            deletionQuery.Load();
            return deletionQuery.ResultRows.Length != 0;
        }
        #endregion

        /// <summary>
        /// Wraps plain object IDs into recursion items.
        /// </summary>
        private void AppendDeletionItems(Guid spsObjectTypeID, bool recursive, params Guid[] spsObjectObjectIDs) { AppendDeletionItems(spsObjectTypeID, recursive, spsObjectObjectIDs.Select(a => new RecursionItem { ObjectID = a }).ToArray()); }

        /// <summary>
        /// Applies each deletion rule of the type to the given objects. Each rule's target class is
        /// queried with a WHERE built from its reverse path, where clause and type filter. Each
        /// returned row that is new by Key and unprotected is added to _deletionItems.
        /// </summary>
        private void AppendDeletionItems(Guid spsObjectTypeID, bool recursive, params RecursionItem[] recursionItems)
        {
            // An empty ID list would produce an empty IN list, so the call returns at once.
            if (recursionItems.Length == 0) return;
            var idList = Strings.JoinQuoted(",", "'", recursionItems.Select(a => a.ObjectID));

            var objType = SPSDataEngineSchemaReader.ObjectTypes[spsObjectTypeID];

            // Select from Deletion class where sourceType enum is in Relation types of SPSObject.
            var srcClass = objType.RelatedClasses.Select(cls => cls.Name).ToList();
            var appendedItems = new List<ObjectCollectionItem>();

            var deletionQuery = new DeletionQuery(Strings.JoinQuoted(",", "'", srcClass), objType.Name) { Distinct = true };
            deletionQuery.Load();
            foreach (var q in deletionQuery.Result)
            {
                // First get new items using the where clause
                ObjectClass cls;
                // Rules naming a class that is not in the schema are ignored.
                if (!SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(q.TargetClass, out cls)) continue;

                // Only classes with an Expression-ObjectID attribute yield an owning object and
                // type; other classes produce pure fragments.
                bool hasExpression = SPSDataEngineSchemaReader.ClassHasAttribute(q.TargetClass, "Expression-ObjectID");
                var typeIdColResult = cls.TypeIdColumn();
                // When the class gives no type ID column, the common class base TypeID column is
                // used instead.
                string typeIDColumn = typeIdColResult.Ok ? typeIdColResult.Data : @"T(SPSCommonClassBase).TypeID";

                var whereParts = new List<string>();

                // The reverse path and the where clause are joined with AND, together with the
                // type filter when there is one. A rule with none of them set would select every
                // fragment of the target class, so it is skipped.
                if (!string.IsNullOrEmpty(q.ReversePath))
                    whereParts.Add("(" + q.ReversePath + ".[Expression-ObjectID] IN (" + idList + "))");
                // The where clause is a format string: {0} becomes the quoted ID list, so a rule
                // like "[X] IN ({0})" is applied to exactly the current objects.
                if (!string.IsNullOrEmpty(q.WhereClause))
                    whereParts.Add("(" + string.Format(q.WhereClause, idList) + ")");

                // The type filter is added only when the class has the expression column to select
                // the type from.
                if (hasExpression && q.TargetTypeIDs.Count > 0)
                    whereParts.Add("(" + typeIDColumn + " IN (" + Strings.JoinQuoted(",", "'", q.TargetTypeIDs) + "))");
                if (whereParts.Count == 0) continue;

                FragmentRequestReport fragReq;
                if (!hasExpression)
                {
                    // TypeID and ObjectID come back as NULL here, so every row from this query
                    // becomes a pure fragment item below.
                    fragReq = new FragmentRequestReport(cls.ID, "NULL AS [TypeID],NULL AS [ObjectID],[ID] AS [FragmentID]")
                    {
                        Where = string.Join(" AND ", whereParts.ToArray()),
                        AllowDistinct = true,
                    };
                }
                else
                {
                    fragReq = new FragmentRequestReport(cls.ID, typeIDColumn + " AS [TypeID],[Expression-ObjectID] AS [ObjectID],[ID] AS [FragmentID]")
                    {
                        Where = string.Join(" AND ", whereParts.ToArray()),
                        AllowDistinct = true,
                    };
                }

                fragReq.Load();

                var itemsResult = fragReq.DataSet.Tables[0];

                foreach (DataRow row in itemsResult.Rows)
                {
                    // Only insert unique IDs (SQL Select Distinct doesn't work when query output contains fragment IDs unless explicitly specified in select list)
                    var parentID = row.GetNGuid("ObjectID");
                    var parentType = row.GetNGuid("TypeID");
                    ObjectCollectionItem item;
                    // A row lacking either ID becomes a fragment-only item, deleted by class and
                    // fragment ID. Otherwise the rule's OnlyFragment decides whether just the
                    // fragment or the whole owning object is deleted.
                    if (!parentID.HasValue || !parentType.HasValue)
                        item = new ObjectCollectionItem
                        {
                            FragmentID = (Guid)row["FragmentID"],
                            ClassID = cls.ID,
                            ClassName = cls.Name,
                            ClassDisplayName = Strings.Coalesce(cls.DisplayName, cls.CustomDisplayName),
                            IsFragment = true
                        };
                    else
                        item = new ObjectCollectionItem
                        {
                            ObjectID = parentID.Value,
                            TypeID = parentType.Value,
                            FragmentID = (Guid)row["FragmentID"],
                            ClassID = cls.ID,
                            ClassName = cls.Name,
                            ClassDisplayName = Strings.Coalesce(cls.DisplayName, cls.CustomDisplayName),
                            IsFragment = q.OnlyFragment
                        };
                    // Duplicates are found by Key across the whole list, so an owner reached
                    // through several rules or fragments is added once. This scans the list for
                    // every row.
                    if (_deletionItems.All(i => i.Key != item.Key))
                    {
                        // Protection is checked by fragment ID for fragments and by object ID
                        // otherwise. Protected items are left out silently, together with anything
                        // reachable only through them.
                        var protectionState = SPSDataEngineSchemaReader.ProtectedDataItems.GetProtectionState(item.IsFragment ? item.FragmentID : item.ObjectID);
                        if (protectionState == DataProtectionState.None)
                        {
                            _deletionItems.Add(item);
                            appendedItems.Add(item);
                        }
                    }
                }
            }

            // If recursive and items were appended with a new type, delete relations by appended type
            if (recursive && appendedItems.Count > 0)
            {
                // Only items with a type ID recurse, grouped by that type; pure fragments end the
                // chain. Recursion stops because each level passes on only items that were new.
                var lookupItems = GetTypedItems(appendedItems);

                foreach (var keyValue in lookupItems.Where(a => a.Key.First == false))
                {
                    // Key yields the owning object ID for these typed items, including those
                    // marked as fragment-only.
                    AppendDeletionItems(keyValue.Key.Second, true, keyValue.Value.ConvertAll(i => i.Key).ToArray());
                }
            }
        }

        #region Perform Deletion

        /// <summary>
        /// Deletes the collected items in reverse order, so items found deeper in the rule
        /// recursion go before the objects that led to them.
        /// </summary>
        public void PerformDeletion(bool sendEvent = true)
        {
            bool useStorage = !string.IsNullOrWhiteSpace(StorageConnectString);
            // Works on a copy, so _deletionItems keeps its contents for later reads.
            var items = new List<ObjectCollectionItem>(_deletionItems);
            items.Reverse();
            while (items.Count > 0)
            {
                // Batches hold at most 50 items, each in its own transaction scope. For example,
                // 120 items give batches of 50, 50 and 20, and a failing batch leaves earlier
                // batches deleted.
                int batchCount = Math.Min(items.Count, 50);
                var batch = items.Take(batchCount).ToList();
                items.RemoveRange(0, batchCount);
                var objectsToDelete = new ObjectsCollection();

                try
                {
                    using (var scope = new SPSTransactionScope())
                    {
                        foreach (var obj in batch)
                        {
                            ObjectBeforeDeletion?.Invoke(null, new DeletionEventArgs(obj));
                            // Items with both type and object ID are handled through the loaded
                            // object, either removing one fragment of it or deleting the whole
                            // object.
                            if (obj.TypeID != Guid.Empty && obj.ObjectID != Guid.Empty)
                            {
                                var delObj = ObjectRequest.GetSPSObject(obj.TypeID, obj.ObjectID);
                                if (obj.IsFragment)
                                {
                                    // The fragment is addressed by class name and fragment ID and
                                    // saved with Update on its owner.
                                    delObj[obj.ClassName, obj.FragmentID].Delete();
                                    delObj.Update();
                                }
                                else
                                {
                                    // sendEvent only affects whole-object deletion; fragment
                                    // removals never send the delete event.
                                    if (sendEvent) EventService.Instance.SendOnDeleteEvent(delObj);

                                    DeletionPrep prepClass;
                                    // An optional prep definition for the type lists fragments to
                                    // remove and relations to clear before the object itself is
                                    // deleted.
                                    if (DeletionPrep.FindDefinition(delObj.TypeID, out prepClass))
                                    {
                                        bool fragsDeleted = false;
                                        foreach (string fragName in prepClass.Fragments)
                                        {
                                            int fragCount = delObj.GetFragmentCount(fragName);
                                            if (fragCount > 0)
                                            {
                                                for (int i = 0; i < fragCount; i++) delObj[fragName, i].Delete();
                                                fragsDeleted = true;
                                            }
                                        }
                                        // Update runs once, after all listed fragments were
                                        // deleted, and only if any existed.
                                        if (fragsDeleted) delObj.Update();

                                        foreach (var definitionItem in prepClass.Definitions)
                                        {
                                            foreach (string relationName in definitionItem.RelationNames)
                                            {
                                                (delObj.Related[definitionItem.ClassName, relationName]).ClearRefs(SPSTransaction.Current);
                                            }
                                        }
                                    }

                                    // Recorded so that its stored files can be removed after the
                                    // batch commits.
                                    objectsToDelete.Add(delObj.TypeID, delObj.ObjectID, (string)null);
                                    delObj.Delete(SPSTransaction.Current);
                                }
                            }
                            else if (obj.IsFragment && obj.FragmentID != Guid.Empty)
                            {
                                // Pure fragments are loaded directly by class and fragment ID.
                                var delFrag = FragmentRequest.GetSPSFragment(obj.ClassID, obj.FragmentID);
                                delFrag.Delete();
                            }
                            else
                                obj.Message = "Invalid deletion entry.";
                        }

                        // Entries matching neither form got a message instead of failing the
                        // batch; ObjectAfterDeletion receives that message.
                        scope.Complete();
                    }
                    // Once the batch is committed, the files stored for the deleted objects go too; a failure is
                    // reported through FileDeletionError and does not undo the deletion.
                    if (useStorage && objectsToDelete.Count > 0)
                    {
                        var objectIds = objectsToDelete.Flatten().Select(p => p.Second).ToArray();
                        var files = DataLayerUtils.ListStorageFilesByObjects(StorageConnectString, objectIds);
                        // If listing fails, that failed result is reported; an empty listing
                        // counts as success and raises nothing.
                        GenericResult fileResult = files.Ok && files.Data.Length > 0 ? DataLayerUtils.DeleteFiles(StorageConnectString, 30, files.Data.Select(f => f.FileGuid).ToArray()) : files;
                        if (!fileResult.Ok) FileDeletionError?.Invoke(null, new FileErrorEventArgs(fileResult.Message, fileResult.Exception, objectIds.Select(id => id.ToString()).ToArray()));
                    }
                    // Each item is reported with its own message, such as the invalid-entry note.
                    if (ObjectAfterDeletion != null) foreach (var obj in batch) ObjectAfterDeletion(null, new DeletionEventArgs(obj, obj.Message));
                }
                catch (Exception ex)
                {
                    // something went wrong
                    if (ObjectAfterDeletion != null)
                        foreach (var obj in batch)
                            ObjectAfterDeletion(null, new DeletionEventArgs(obj, (obj.IsFragment ? "Fragment" : "Object") + " could not be deleted.", ex));
                    else throw;
                }
            }

            if (DeletionFinished != null) DeletionFinished(null, new EventArgs());
        }

        #endregion

        /// <summary>
        /// Groups items by whether TypeID is empty, keyed by ClassID in that case and by TypeID
        /// otherwise. For example, a pure fragment of class C keys as (true, C), and any item of
        /// type T keys as (false, T).
        /// </summary>
        private static Dictionary<Pair<bool, Guid>, List<ObjectCollectionItem>> GetTypedItems(IEnumerable<ObjectCollectionItem> items)
        {
            var lookupItems = new Dictionary<Pair<bool, Guid>, List<ObjectCollectionItem>>();
            foreach (var item in items)
            {
                // Bool TRUE if type ID is not set
                var lookup = new Pair<bool, Guid>(item.TypeID == Guid.Empty, item.TypeID == Guid.Empty ? item.ClassID : item.TypeID);
                if (!lookupItems.TryGetValue(lookup, out var list))
                {
                    list = new List<ObjectCollectionItem>();
                    lookupItems[lookup] = list;
                }
                list.Add(item);
            }
            return lookupItems;
        }

        /// <summary>
        /// Groups items by TypeID in first-seen order. Pure fragments all have an empty TypeID, so
        /// they share one group named after the first of them.
        /// </summary>
        public List<FixedListItem> GetFixedList()
        {
            var list = new List<FixedListItem>();
            var groupLookup = new Dictionary<Guid, FixedListItem>();
            foreach (var i in _deletionItems)
            {
                if (!groupLookup.TryGetValue(i.TypeID, out var group))
                {
                    group = new FixedListItem(i);
                    groupLookup[i.TypeID] = group;
                    list.Add(group);
                }
                else
                    group.AddItem(i);
            }
            return list;
        }

        /// <summary>
        /// Pairs typeIDs and objectIDs by index into the shape the grouped DeleteObjects takes.
        /// Types [A, B, A] with objects [1, 2, 3] give A: [1, 3] and B: [2]. objectIDs needs at
        /// least as many entries as typeIDs.
        /// </summary>
        public static Dictionary<Guid, List<Guid>> GetGroupedList(Guid[] typeIDs, Guid[] objectIDs)
        {
            var groupedList = new Dictionary<Guid, List<Guid>>();
            for (int i = 0; i < typeIDs.Length; i++)
            {
                var typeId = typeIDs[i];
                var objId = objectIDs[i];
                if (!groupedList.TryGetValue(typeId, out var list))
                {
                    list = new List<Guid>();
                    groupedList[typeId] = list;
                }
                list.Add(objId);
            }
            return groupedList;
        }
    }
}
