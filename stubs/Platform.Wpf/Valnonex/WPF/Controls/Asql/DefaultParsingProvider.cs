// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Tokens: quoted strings, @parameters, bracketed names, words, numbers and operators.</summary>
    public class DefaultParsingProvider : IAsqlParsingProvider
    {
        private static readonly Regex TokenRegex = new Regex(@"'(?:[^']|'')*'|@\w+|\[[^\]]*\]|[\w.-]+|<>|<=|>=|\S");

        public IList<string> Tokenize(string text)
        {
            return TokenRegex.Matches(text ?? string.Empty).Cast<Match>().Select(m => m.Value).ToList();
        }
    }
}
