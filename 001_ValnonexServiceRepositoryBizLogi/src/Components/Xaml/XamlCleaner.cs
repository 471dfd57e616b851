/*
 * Removes from a XAML string every element and attribute whose prefix appears in the root's
 * mc:Ignorable list, plus prefixes bound on the root to the WPF presentation namespace. The text
 * is parsed into an XmlDocument, StripNodes walks it recursively with a predicate, and the
 * re-serialized InnerXml is returned. Null or empty input is returned as is. On any exception the
 * error is logged and the original text is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    public static class XamlCleaner
    {
        private const string AvNamespaceUri = @"http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        public static string StripSapContent(string xamlContent, Guid xamlVersionId)
        {
            if (string.IsNullOrEmpty(xamlContent))
                return xamlContent;

            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xamlContent);
                // GetAttribute returns an empty string when the attribute is absent. In that case
                // the document is returned re-serialized with nothing stripped.
                var ignorable = doc.DocumentElement.GetAttribute("mc:Ignorable");
                if (!string.IsNullOrEmpty(ignorable))
                {
                    // Example: "sap sap2010" splits into the prefixes sap and sap2010.
                    var ignorables = new Regex(@"\s").Split(ignorable).ToList();
                    // Example: xmlns:av bound to the presentation namespace adds "av", the part
                    // after the last colon of the attribute name.
                    foreach (XmlAttribute attribute in doc.DocumentElement.Attributes)
                    {
                        if (new[] { AvNamespaceUri }.Contains(attribute.Value))
                        {
                            ignorables.Add(attribute.Name.Split(':').Last());
                        }
                    }

                    // The predicate returns the node itself when its name has an ignorable prefix.
                    // Otherwise it returns the first attribute with such a prefix, or null.
                    StripNodes(doc.ChildNodes, node =>
                                               {
                                                   return ignorables.Any(i => node.Name.StartsWith(i + ":"))
                                                              ? node
                                                              : node.Attributes?.Cast<XmlNode>().Where(a => ignorables.Any(i => a.Name.StartsWith(i + ":"))).FirstOrDefault();
                                               });
                }



                return doc.InnerXml;
            }
            catch (Exception ex)
            {
                // Logs the inner exception when there is one.
                LoggerManager.GetLog().Error($"Xaml Cleaner: Was failed to optimize xaml content for workflow version = '{xamlVersionId}':", ex.InnerException ?? ex);
            }

            return xamlContent;
        }

        private static void StripNodes(XmlNodeList nodes, Func<XmlNode, XmlNode> readyToRemove)
        {
            // All nodes in one ChildNodes list share a parent. The list is never empty: the root
            // call follows a successful load, and recursion happens only when HasChildNodes is
            // true.
            var parentNode = nodes[0].ParentNode;
            var forRemoving = new List<XmlNode>();

            foreach (XmlNode node in nodes)
            {
                // A node marked for removal is not descended into.
                var stripChildren = node.HasChildNodes;

                var removeCandidate = readyToRemove(node);
                if (removeCandidate != null)
                {
                    if (removeCandidate is XmlAttribute removeCandidateAttr)
                    {
                        // An attribute is removed at once, by qualified name, from the current
                        // node.
                        node.Attributes.RemoveNamedItem(removeCandidateAttr.Name);
                    }
                    else if (removeCandidate is XmlNode removeCandidateNode)
                    {
                        // Elements are removed only after the loop, because XmlNodeList is live
                        // and removing nodes while enumerating it would disturb the iteration.
                        forRemoving.Add(removeCandidateNode);
                        stripChildren = false;
                    }
                }

                if (stripChildren)
                {
                    StripNodes(node.ChildNodes, readyToRemove);
                }
            }

            foreach (var itemForRemoving in forRemoving)
            {
                parentNode.RemoveChild(itemForRemoving);
            }
        }
    }
}
