// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Collections.Generic;
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Splits ASQL text into tokens for highlighting.</summary>
    public interface IAsqlParsingProvider
    {
        IList<string> Tokenize(string text);
    }
}
