/*
 * Named print layout holding header, footer and template text, with ApplyTemplate and IsDefault as
 * separate flags.
 */
namespace Valnonex.Pandora.Contracts
{
    public class PrintLayoutInfo
    {
        public string Name { get; set; }

        public string Header { get; set; }

        public string Footer { get; set; }

        public string Template { get; set; }

        public bool ApplyTemplate { get; set; }
        public bool IsDefault { get; set; }
    }
}
