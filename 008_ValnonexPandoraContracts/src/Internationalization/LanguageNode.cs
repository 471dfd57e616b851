/*
 * Names a language node and nests child nodes into a tree through Children, while Parent holds a
 * nullable int.
 */
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LanguageNode
    {
        public int NodeId { get; set; }

        public string Name { get; set; }

        public List<LanguageNode> Children { get; set; }

        public int? Parent { get; set; }
    }
}
