/*
 * Turns a content widget template's JSON into a tree of DataDescriptor nodes naming the data paths
 * the template binds to. GetTemplateInfo parses each template once. It flattens nested Items
 * arrays with PrepareTemplate, records path strings, control property spans and extension paths,
 * and keeps the result in a cache-provider dictionary until RemoveFromCache drops it. The private
 * Build filters and aliases those paths, uses Find and the control descriptor map to add paths
 * derived from related control properties, then sorts them and lets AddChildren grow the tree,
 * consulting the schema for reference columns. UpdateControlsCache swaps in a fresh lazy map so
 * control descriptors are fetched again on next use.
 */
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    using ContentWidgetTemplateInfoKey = Valnonex.Pandora.Contracts.ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey;

    public class DataDescriptorBuilder : IDataDescriptorBuilder
    {
        private readonly ISchemaService _schemaService;
        private readonly IControlDescriptorService _controlDescriptorService;
        /// <summary>
        /// Not readonly because UpdateControlsCache replaces it; the map is built on first access
        /// to Value.
        /// </summary>
        private Lazy<Dictionary<string, ControlDescriptor>> _controlDescriptors;
        /// <summary>
        /// Parsed templates keyed by ContentWidgetTemplateInfoKey, whose Json is what gets parsed
        /// and whose Id lets RemoveFromCache drop every cached variant of one template.
        /// </summary>
        private readonly IDictionary<ContentWidgetTemplateInfoKey, TemplateInfo> _templateInfos;

        public DataDescriptorBuilder(ISchemaService schemaService, IControlDescriptorService controlDescriptorService, ICacheProvider cacheProvider)
        {
            _schemaService = schemaService;
            _controlDescriptorService = controlDescriptorService;
            _templateInfos = cacheProvider.CreateDictionary<ContentWidgetTemplateInfoKey, TemplateInfo>("DataDescriptorBuilder_TemplateInfos");
            InitControls();
        }

        private void InitControls()
        {
            // DistinctBy leaves one descriptor per name so ToDictionary meets no duplicate keys;
            // the map is null only when the service itself is null, which Build tolerates through
            // its ?. access.
            _controlDescriptors = new Lazy<Dictionary<string, ControlDescriptor>>(() => ((IControlDescriptorGetter)_controlDescriptorService)?.GetDescriptors().DistinctBy(d => d.Name).ToDictionary(k => k.Name, k => k));
        }

        public void UpdateControlsCache()
        {
            // Cached TemplateInfo entries stay as they are; only the control descriptor map is
            // rebuilt, lazily, on the next Build.
            InitControls();
        }

        /// <summary>
        /// Binary search over spans ordered by offset, returning the span whose Properties text
        /// strictly contains position, or null when position lies outside the first start and last
        /// end or no span is hit. E.g. spans [10,50] and [60,90] with position 70: middle 0 misses
        /// and left moves to 1, then middle 1 contains 70 and is returned.
        /// </summary>
        private static ControlPropertyPosition Find(ControlPropertyPosition[] propertyPositions, int position)
        {
            var count = propertyPositions.Length;
            int left = 0, right = count - 1;
            if (count <= 0 || propertyPositions[right].EndPropertiesPosition < position || position < propertyPositions[0].StartPropertiesPosition)
            {
                return null;
            }
            // Twelve probes are enough to narrow a sorted range of up to 4095 spans.
            for (int i = 0, middle = right / 2; i < 12; i++)
            {
                var propertyPosition = propertyPositions[middle];
                // Both bounds are exclusive, so a position exactly on a start or end offset counts
                // as a miss.
                if (propertyPosition.StartPropertiesPosition < position && position < propertyPosition.EndPropertiesPosition)
                {
                    return propertyPosition;
                }
                if (position < propertyPosition.StartPropertiesPosition)
                {
                    right = middle - 1;
                }
                else
                {
                    left = middle + 1;
                }
                middle = (right - left) / 2 + left;
            }
            return null;
        }

        /// <summary>
        /// Empties every non-empty "Items" array and moves its bracketed text, itself prepared
        /// recursively, ahead of the rest, so nested items become separate top-level fragments.
        /// E.g. {"Items":[{"a":1}],"x":2} becomes [{"a":1}]{"Items":[],"x":2}.
        /// </summary>
        private string PrepareTemplate(string template)
        {
            // The pattern also consumes the first character inside the bracket, so an empty Items
            // array never matches and match.Length is 10.
            var itemRegex = new Regex("\"Items\":\\[[^\\]]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var itemRegexMatches = itemRegex.Matches(template);
            if (itemRegexMatches.Count == 0)
            {
                return template;
            }
            var removedItems = new StringBuilder();
            var preparedStringBuilder = new StringBuilder();
            var startPosition = 0;
            foreach (Match match in itemRegexMatches)
            {
                var endPosition = match.Index + match.Length;
                // A match ending before the scan position lies inside an array already cut out;
                // the recursive call on that text handles it.
                if (endPosition < startPosition)
                {
                    continue;
                }

                preparedStringBuilder.Append(template.Substring(startPosition, match.Index - startPosition));
                preparedStringBuilder.Append("\"Items\":[]");

                // Scanning resumes after the character the regex consumed; c, prevC and nextC form
                // a sliding window over the template.
                startPosition = endPosition;
                var c = template[startPosition];
                var prevC = c;
                var nextC = template[startPosition + 1];
                // A string is entered only at a quote directly after a colon and left at an
                // unescaped quote followed by } or a comma, so brackets inside such values are not
                // counted.
                var isInsideAString = false;
                // The loop ends on the ] that closes the Items array, at depth zero and outside a
                // string.
                for (int opened = 0; isInsideAString || opened != 0 || c != ']'; prevC = c, c = nextC, nextC = template[++startPosition + 1])
                {
                    if (isInsideAString)
                    {
                        if (c == '\"' && prevC != '\\' && (nextC == '}' || nextC == ','))
                        {
                            isInsideAString = false;
                        }
                    }
                    else
                    {
                        if (c == '\"' && prevC == ':')
                        {
                            isInsideAString = true;
                        }
                        else if (c == '[')
                        {
                            opened++;
                        }
                        else if (c == ']')
                        {
                            opened--;
                        }
                    }
                }
                // Steps past the closing ]; match.Index + 8 is the offset of the opening [, so the
                // cut text keeps both brackets.
                startPosition++;
                removedItems.Append(PrepareTemplate(template.Substring(match.Index + 8, startPosition - match.Index - 8)));
            }
            preparedStringBuilder.Append(template.Substring(startPosition));
            // Cut arrays come first, in match order, followed by the outer template with its
            // emptied arrays.
            return removedItems + preparedStringBuilder.ToString();
        }

        /// <summary>
        /// Parsing is cached per template key, so only path filtering and tree building run on
        /// every call.
        /// </summary>
        public DataDescriptor Build(ContentWidgetTemplateInfo template, string startNode, string alias = null, IEnumerable<string> additionalPaths = null)
        {
            var templateInfo = GetTemplateInfo(template);
            return Build(templateInfo, startNode, alias, additionalPaths);
        }

        public void RemoveFromCache(Guid templateId)
        {
            // Keys are copied to an array first so the dictionary is not changed while it is being
            // enumerated.
            var keysToClear = _templateInfos.Select(s => s.Key).Where(w => w.Id == templateId).ToArray();
            foreach (var key in keysToClear)
            {
                _templateInfos.Remove(key);
            }
        }

        private TemplateInfo GetTemplateInfo(ContentWidgetTemplateInfo template)
        {
            var key = template.Key;
            if (_templateInfos.TryGetValue(key, out var templateInfo))
            {
                return templateInfo;
            }
            // Captures each "path" string value made of word characters, _, -, . and whitespace,
            // with the offset of the whole match.
            var pathRegex = new Regex("\"path\"\\s*:\\s*\"([\\w_\\-.\\s]+)\"", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Group 1 is the control name and group 2 the Properties text from after [ up to and
            // including the first }], whose offsets are what Find searches.
            var controlDataRegex = new Regex("ControlName\":\"([^\"]+)\".+?Properties\":\\[(.+?}])", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var preparedTemplate = PrepareTemplate(key.Json);
            // A missing DataModelExtensions string yields an empty extension.
            var dataModelExtension = template.DataModelExtensions?.FromJson<DataModelExtension>() ?? new DataModelExtension();
            // ControlPropertyPositions come out in match order, so ascending by offset as Find
            // requires.
            templateInfo = new TemplateInfo
            {
                Template = preparedTemplate,
                PropertyPaths = dataModelExtension.Properties.SelectMany(s => s.Parameters).Select(p => p.Path).Union(dataModelExtension.Properties.Select(s => s.Path)).ToList(),
                DataModelExtension = dataModelExtension,
                ControlPropertyPositions = controlDataRegex.Matches(preparedTemplate).Cast<Match>().Select(m => new ControlPropertyPosition
                {
                    Name = m.Groups[1].Value,
                    Properties = m.Groups[2].Value,
                    StartPropertiesPosition = m.Groups[2].Index,
                    EndPropertiesPosition = m.Groups[2].Index + m.Groups[2].Length
                }).ToArray(),
                TemplatePaths = pathRegex.Matches(preparedTemplate).Cast<Match>().Select(path => new PathPosition
                {
                    Path = path.Groups[1].Value,
                    Index = path.Index
                }).ToArray()
            };
            _templateInfos[key] = templateInfo;
            return templateInfo;
        }

        /// <summary>
        /// Adds and returns the path, or returns null when it is empty or, with a start node given,
        /// does not begin with it. The start node is swapped for the alias only when both are set:
        /// start node "Order" and alias "o" turn "Order.Customer.Name" into "o.Customer.Name".
        /// </summary>
        private static string AddPath(ICollection<string> paths, bool checkStartPart, string pathFromTemplate, string startNode, int startNodeLength, bool replace, string alias)
        {
            if (string.IsNullOrEmpty(pathFromTemplate) || checkStartPart && !pathFromTemplate.StartsWith(startNode))
            {
                return null;
            }
            var path = checkStartPart & replace ? alias + pathFromTemplate.Substring(startNodeLength) : pathFromTemplate;
            paths.Add(path);
            return path;
        }

        private DataDescriptor Build(TemplateInfo templateInfo, string startNode, string alias, IEnumerable<string> additionalPaths)
        {
            var extraProperties = templateInfo.DataModelExtension.ExtraProperties;
            // An empty or null start node turns off both the prefix filter and alias replacement.
            var checkStartPart = !string.IsNullOrEmpty(startNode);
            var startNodeLength = startNode?.Length ?? 0;
            var replace = alias != null;
            var paths = new List<string>();
            foreach (var path in templateInfo.TemplatePaths)
            {
                var rightPath = path.Path;
                var addedPath = AddPath(paths, checkStartPart, rightPath, startNode, startNodeLength, replace, alias);
                if (addedPath == null)
                {
                    continue;
                }

                // Only paths lying inside some control's Properties text can produce derived
                // paths.
                var propertyPosition = Find(templateInfo.ControlPropertyPositions, path.Index);
                if (propertyPosition == null)
                {
                    continue;
                }
                // Only control properties that name a RelatedProperty can add derived paths.
                // Controls whose name is not present in the map are skipped.
                ControlDescriptor controlDescriptor = null;
                _controlDescriptors.Value?.TryGetValue(propertyPosition.Name, out controlDescriptor);
                var controlPropertyDescriptors = controlDescriptor?.Properties.Where(w => !string.IsNullOrEmpty(w.RelatedProperty)).ToArray();
                if (controlPropertyDescriptors == null || controlPropertyDescriptors.Length == 0)
                {
                    continue;
                }

                // Locates this path within the control properties and backs up to the nearest
                // preceding "Name" key, so the regex below reads the name of the property that
                // holds the path.
                var pathPosition = propertyPosition.Properties.IndexOf("path\":\"" + rightPath, 0, StringComparison.Ordinal);
                var properties = propertyPosition.Properties.Substring(propertyPosition.Properties.LastIndexOf("\"Name\"", pathPosition, StringComparison.Ordinal));
                var matchValue = Regex.Match(properties, "Name\":\"([^\"]+).+?path\":\"" + rightPath, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!matchValue.Success)
                {
                    continue;
                }
                var fieldName = matchValue.Groups[1].Value;
                // Each descriptor tied to that property adds one child path built from its own
                // value in the same control. E.g. a property Source holding Order.Customer and a
                // descriptor DisplayField related to Source with value Name add
                // Order.Customer.Name.
                foreach (var propertyDescriptor in controlPropertyDescriptors.Where(w => w.RelatedProperty == fieldName))
                {
                    var value = Regex.Match(propertyPosition.Properties, "Name\":\"" + propertyDescriptor.Name + "\",\"Value\":\"([^\"]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (value.Success)
                    {
                        paths.Add($"{addedPath}.{value.Groups[1].Value}");
                    }
                }
            }
            // Additional and extension paths pass the same start-node filter and alias
            // replacement; the returned value is discarded.
            additionalPaths?.ToList().ForEach(path => AddPath(paths, checkStartPart, path, startNode, startNodeLength, replace, alias));
            templateInfo.PropertyPaths.ForEach(path => AddPath(paths, checkStartPart, path, startNode, startNodeLength, replace, alias));

            // Returns null, not an empty descriptor, when nothing survives filtering.
            if (paths.Count == 0)
            {
                return null;
            }

            // Sorting keeps paths with equal prefixes adjacent, which AddChildren uses to merge
            // repeated segments; Distinct drops exact duplicates.
            paths.Sort();
            var pathsArray = paths.Distinct().Select(s => s.Split('.')).ToArray();

            var dictionary = new Dictionary<string, DataDescriptor>();

            // The root takes the first segment of the first sorted path, and the dictionary keys
            // every node by its full dotted path starting with that name.
            var dataDescriptor = new DataDescriptor { Name = pathsArray[0][0] };
            dictionary.Add(dataDescriptor.Name, dataDescriptor);
            AddChildren(1, pathsArray, dataDescriptor, "", dataDescriptor.Name, dictionary);

            // Extra properties only mark nodes the tree already has; a path with no node is
            // ignored.
            foreach (var extraProperty in extraProperties)
            {
                if (checkStartPart && !extraProperty.Path.StartsWith(startNode))
                {
                    continue;
                }
                var path = checkStartPart & replace ? alias + extraProperty.Path.Substring(startNodeLength) : extraProperty.Path;
                if (dictionary.TryGetValue(path, out var descriptor))
                {
                    descriptor.IsExtraProperty = true;
                    descriptor.ExtraPropertyExpression = extraProperty.Expression;
                    descriptor.ReferencePath = extraProperty.ReferenceName;
                }
            }
            return dataDescriptor;
        }

        /// <summary>
        /// Creates the children of root at segment index level from every split path whose earlier
        /// segments fit under path, recursing depth first. E.g. o.Customer.Name, o.Customer.Phone
        /// and o.Id give o with children Customer (Name, Phone) and Id.
        /// </summary>
        private void AddChildren(int level, string[][] arrayPaths, DataDescriptor root, string parentPart, string path, Dictionary<string, DataDescriptor> descriptors)
        {
            var children = new List<DataDescriptor>();
            DataDescriptor prev = null;
            foreach (var one in arrayPaths)
            {
                // Beyond level 1, a path only belongs under this parent when its segments after
                // the first one match the parent's path.
                if (one.Length <= level || (level > 1 && !path.EndsWith("." + string.Join(".", one, 1, level - 1), StringComparison.Ordinal)))
                {
                    continue;
                }

                var part = one[level];
                // Consecutive paths sharing this segment yield one node; a segment already created
                // but not just before is skipped by the dictionary check.
                if (prev == null || prev.Name != part)
                {
                    var newPath = path + "." + part;
                    if (descriptors.ContainsKey(newPath))
                    {
                        continue;
                    }

                    prev = new DataDescriptor
                    {
                        Name = part
                    };

                    descriptors.Add(newPath, prev);

                    // The parent segment is looked up as an entity and the current segment as its
                    // attribute; at level 1 there is no parent segment, so no schema lookup
                    // happens.
                    if (level > 1 && GetColumnInfo(parentPart, part, out var columnInfo) && columnInfo?.Type == ColumnType.Reference)
                    {
                        if (columnInfo is ReferenceColumn refColumn)
                        {
                            var currDescriptor = descriptors[newPath];
                            currDescriptor.IsMultiRelation = !refColumn.IsOneToOne;
                            currDescriptor.IsMtoN = refColumn.IsManyToMany;
                            currDescriptor.SetParameter("ReferenceTo", refColumn.ReferenceTo);
                            currDescriptor.SetParameter("AttributeTo", refColumn.ReferenceAttributeName);
                        }
                    }
                    else if (descriptors.TryGetValue(path, out var descriptor) && descriptor.IsMultiRelation && part == "Count")
                    {
                        descriptor.AddMultiRelationCount = true;
                        continue;
                    }

                    AddChildren(level + 1, arrayPaths, prev, part, newPath, descriptors);

                    children.Add(prev);
                }
            }
            // Leaves get null rather than an empty array.
            root.Children = children.Count > 0 ? children.ToArray() : null;
        }

        private bool GetColumnInfo(string className, string columnName, out ColumnInfo columnInfo)
        {
            columnInfo = _schemaService.GetEntityAttribute(className, columnName);
            return columnInfo != null;
        }
    }
}
