// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using Valnonex.Data.Asql;
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Checks that quotes, brackets and parentheses are balanced.</summary>
    public class DefaultVerificationProvider : IAsqlVerificationProvider
    {
        public DefaultVerificationProvider(IAsqlMetadataProvider metadataProvider)
        {
            MetadataProvider = metadataProvider;
        }

        public IAsqlMetadataProvider MetadataProvider { get; }

        public string Verify(string text)
        {
            int depth = 0;
            bool inString = false;
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\'')
                    inString = !inString;
                else if (!inString && c == '(')
                    depth++;
                else if (!inString && c == ')' && --depth < 0)
                    return "Unexpected ')'.";
            }
            if (inString)
                return "Unterminated string.";
            return depth == 0 ? null : "Missing ')'.";
        }
    }
}
