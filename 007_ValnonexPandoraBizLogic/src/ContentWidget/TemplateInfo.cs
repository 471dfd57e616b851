/*
 * Holds what DataDescriptorBuilder parses once from a prepared template and caches: path strings
 * with offsets, each control's Properties text with its span, and data model extension paths.
 */
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    internal class PathPosition
    {
        public string Path { get; set; }
        public int Index { get; set; }
    }

    internal class ControlPropertyPosition
    {
        public string Name { get; set; }
        public string Properties { get; set; }
        /// <summary>
        /// Offsets into the prepared template, not the original JSON.
        /// </summary>
        public int StartPropertiesPosition { get; set; }
        public int EndPropertiesPosition { get; set; }
    }

    internal class TemplateInfo
    {
        public ControlPropertyPosition[] ControlPropertyPositions { get; set; }
        public string Template { get; set; }
        public PathPosition[] TemplatePaths { get; set; }
        public List<string> PropertyPaths { get; set; }
        public DataModelExtension DataModelExtension { get; set; }
    }
}
