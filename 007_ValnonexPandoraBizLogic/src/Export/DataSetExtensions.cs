/*
 * Turns a DataSet into XML in which any record that another record references by GUID is moved
 * ahead of the record that references it. SortByReferences loads the written XML, and BuildCache
 * records each element's document position and maps each ID GUID to its record. Repeated passes
 * then lower each referenced record's position below its earliest referrer, and the queued moves
 * are applied to the tree. ToSortedBytesArray adds null-string markers and text rewrites that mark
 * empty elements xsi:nil, while WriteSortedXml only sorts.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Valnonex.Common.Extensions;

namespace Valnonex.Pandora.BizLogic.Export
{
    internal static class DataSetExtensions
    {
        #region Methods

        public static byte[] ToSortedBytesArray(this DataSet dataSet)
        {
            using (var stream1 = new MemoryStream())
            using (var stream2 = new MemoryStream())
            {
                // Works on a copy so the markers written by FixEmptyStringFields never reach the
                // caller's DataSet.
                var exportSet = dataSet.Copy();
                FixEmptyStringFields(exportSet);

                exportSet.WriteXml(stream2, XmlWriteMode.IgnoreSchema);
                SortByReferences(stream2, stream1);

                string xmlString = Encoding.UTF8.GetString(stream1.ToArray());

                // Rewrites each self-closing element without attributes, such as <Note/>, as <Note
                // xsi:nil="true" />. This runs before the keep marker is stripped, so an element
                // holding exactly that marker ends up as an empty <Note></Note> and not as nil.
                xmlString = Regex.Replace(xmlString, @"<(\w+)\s*/>", "<$1 xsi:nil=\"true\" />");
                xmlString = xmlString.Replace("__KEEP_EMPTY_STRING__", String.Empty);
                // Deletes the whole line, with its indentation and line break, of each element
                // whose only content is the remove marker, so string columns that were null leave
                // no element.
                xmlString = Regex.Replace(xmlString, @"[ \t]*<\w+>" + Regex.Escape("__REMOVE_STRING__") + @"</\w+>[ \t]*\r?\n", String.Empty);

                // Adds the xsi namespace that the nil attributes need to the root element.
                if (!xmlString.Contains("xmlns:xsi"))
                {
                    // The pattern cannot match the XML declaration, closing tags or comments, so
                    // its first match is the root element's name; the count of 1 inserts the
                    // declaration there only.
                    xmlString = new Regex(@"<[^\s/>?!]+").Replace(xmlString, "$0 xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", 1);
                    return Encoding.UTF8.GetBytes(xmlString);
                }

                return Encoding.UTF8.GetBytes(xmlString);
            }
        }

        /// <summary>
        /// Puts the remove marker into each null cell of a string column, for ToSortedBytesArray to
        /// delete line by line.
        /// </summary>
        private static void FixEmptyStringFields(this DataSet ds)
        {
            foreach (DataTable table in ds.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    foreach (DataColumn column in table.Columns)
                    {
                        if (column.DataType == typeof(string) && row.IsNull(column))
                        {
                            row[column] = "__REMOVE_STRING__";
                        }
                    }
                }
            }
        }

        public static void WriteSortedXml(this DataSet dataSet, Stream output, XmlWriteMode mode)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                dataSet.WriteXml(stream, mode);
                SortByReferences(stream, output);
            }
        }

        private static void SortByReferences(Stream input, Stream output)
        {
            // WriteXml leaves the stream at its end, so it is rewound before reading.
            input.Position = 0;

            // With CheckCharacters off, the reader accepts characters that XML forbids instead of
            // throwing.
            using (var reader = XmlReader.Create(input, new XmlReaderSettings { CheckCharacters = false }))
            {
                var document = XDocument.Load(reader, LoadOptions.PreserveWhitespace).Sanitize();
                var moveItemsQueue = new MoveItemKeyedCollection();
                var descendants = document.Descendants().ToList();

                // counter receives the number of GUID leaves not named ID, which are the
                // references; it caps the passes below.
                BuildCache(descendants, out var idToRefDictionary, out var refToNumberDictionary, out var counter);

                var xmlReferencesCount = counter;

                // Runs at most reference count plus one passes and stops sooner once a pass finds
                // no reference still pointing forward. The cap ends the loop when references form
                // a cycle: with A pointing to B and B pointing to A, each pass pushes one of them
                // lower again.
                while (xmlReferencesCount >= 0)
                {
                    var anyHandled = false;

                    foreach (var element in descendants)
                    {
                        if (!IsGuid(element, false, out var idValue))
                        {
                            continue;
                        }

                        // The reference's parent is the record holding it; idElement is the record
                        // holding the matching ID.
                        XElement parentElement = element.Parent;
                        // Skips GUIDs that have no ID element in the document, and references
                        // whose record already sits before the target by cached position.
                        if (!idToRefDictionary.TryGetValue(idValue, out var idElement) || idElement == null ||
                            !IsBefore(parentElement, idElement, refToNumberDictionary))
                        {
                            continue;
                        }

                        // Example: a record at position 3 that references a record at position 10
                        // gives the target position 2, so later passes see it just ahead of its
                        // referrer.
                        var newPositionTemp = refToNumberDictionary[parentElement] - 1;
                        refToNumberDictionary[idElement] = newPositionTemp;

                        // Each target is queued once; if it is already queued, the smaller
                        // position wins, so it lands ahead of its earliest referrer.
                        if (!moveItemsQueue.Contains(idElement))
                        {
                            moveItemsQueue.Add(new MoveItem(parentElement, idElement, newPositionTemp));
                        }
                        else
                        {
                            var queueItem = moveItemsQueue[idElement];
                            if (queueItem.NewPosition > newPositionTemp)
                            {
                                queueItem.NewPosition = newPositionTemp;
                                queueItem.MoveBeforeThis = parentElement;
                            }
                        }

                        anyHandled = true;
                    }

                    if (!anyHandled)
                    {
                        break;
                    }

                    xmlReferencesCount--;
                }

                var moved = new System.Collections.Generic.Dictionary<XElement, XElement>();

                foreach (var item in moveItemsQueue.OrderByDescending(x => x.NewPosition))
                {
                    XElement moveBeforeThis = item.MoveBeforeThis;
                    if (moveBeforeThis.Parent == null)
                    {
                        // A target that was moved earlier is now detached, so the copy inserted
                        // for it is looked up and used instead.
                        moveBeforeThis = moved[moveBeforeThis];
                    }

                    // LINQ to XML clones an element that already has a parent when it is added, so
                    // this inserts a copy and the Remove below detaches the original.
                    moveBeforeThis.AddBeforeSelf(item.MoveThis);
                    // Taken before the whitespace is added, so it is the inserted copy; moved maps
                    // the original element to this copy.
                    var previousNodeOfTargetNode = moveBeforeThis.PreviousNode as XElement;
                    moveBeforeThis.AddBeforeSelf("\n  ");
                    item.MoveThis.Remove();

                    moved.Add(item.MoveThis, previousNodeOfTargetNode);
                }

                var bytes = Encoding.UTF8.GetBytes(document.ToString());
                output.Write(bytes, 0, bytes.Length);
                return;
            }
        }

        /// <summary>
        /// Gives each element its document-order index, counts GUID leaves not named ID as
        /// references, and maps each ID GUID to that element's parent; if an ID repeats, the first
        /// one is kept.
        /// </summary>
        public static void BuildCache(System.Collections.Generic.List<XElement> descendants, out System.Collections.Generic.Dictionary<Guid, XElement> idToRefDictionary, out System.Collections.Generic.Dictionary<XElement, int> refToNumberDictionary, out int xmlReferencesCount)
        {
            idToRefDictionary = new System.Collections.Generic.Dictionary<Guid, XElement>();
            refToNumberDictionary = new System.Collections.Generic.Dictionary<XElement, int>();
            int counter = 0;
            xmlReferencesCount = 0;

            foreach (XElement element in descendants)
            {
                refToNumberDictionary[element] = counter++;
                if (!IsGuid(element, out bool idTag, out Guid idValue))
                {
                    continue;
                }

                if (!idTag)
                {
                    xmlReferencesCount++;
                    continue;
                }

                if (!idToRefDictionary.ContainsKey(idValue))
                {
                    idToRefDictionary.Add(idValue, element.Parent);
                }
            }
        }

        /// <summary>
        /// Compares cached indices when both elements are cached, and otherwise falls back to
        /// document order through XNode.IsBefore.
        /// </summary>
        public static bool IsBefore(XElement first, XElement second, System.Collections.Generic.Dictionary<XElement, int> positionCache)
        {
            if (positionCache.TryGetValue(first, out var firstPosition) && positionCache.TryGetValue(second, out var secondPosition))
            {
                return firstPosition < secondPosition;
            }
            return first.IsBefore(second);
        }

        /// <summary>
        /// True for a non-empty leaf whose text parses as a Guid and whose name is ID (ignoring
        /// case) exactly when lookupPrimary is true.
        /// </summary>
        private static bool IsGuid(XElement element, bool lookupPrimary, out Guid guid)
        {
            guid = Guid.Empty;
            return element != null
                && !element.HasElements
                && !element.IsEmpty
                && element.Name.LocalName.Equals("ID", StringComparison.OrdinalIgnoreCase) == lookupPrimary
                && Guid.TryParse(element?.Value, out guid);
        }

        /// <summary>
        /// Makes the same leaf and Guid test without a name filter; idTag reports whether the name
        /// is ID even when the result is false.
        /// </summary>
        private static bool IsGuid(XElement element, out bool idTag, out Guid guid)
        {
            idTag = false;
            guid = Guid.Empty;
            if (element == null)
            {
                return false;
            }
            idTag = element.Name.LocalName.Equals("ID", StringComparison.OrdinalIgnoreCase);
            return element != null
                && !element.HasElements
                && !element.IsEmpty
                && Guid.TryParse(element.Value, out guid);
        }
        #endregion

        #region Nested type: MoveItem

        /// <summary>
        /// One queued relocation: MoveThis is placed right before MoveBeforeThis, and NewPosition
        /// sets the order in which moves are applied.
        /// </summary>
        private class MoveItem
        {
            #region Constructors

            public MoveItem(XElement moveBeforeThis, XElement moveThis, int newPosition)
            {
                MoveBeforeThis = moveBeforeThis;
                MoveThis = moveThis;
                NewPosition = newPosition;
            }

            #endregion

            #region Properties

            public XElement MoveBeforeThis { get; set; }
            public XElement MoveThis { get; set; }
            public int NewPosition { get; set; }

            #endregion
        }

        #endregion

        #region Nested type: MoveItemKeyedCollection

        /// <summary>
        /// Keyed by the element to move, so a target is queued once and can be looked up to lower
        /// its position.
        /// </summary>
        private class MoveItemKeyedCollection : KeyedCollection<XElement, MoveItem>
        {
            #region Methods

            protected override XElement GetKeyForItem(MoveItem item)
            {
                return item.MoveThis;
            }

            #endregion
        }

        #endregion
    }
}
