// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Collections.Generic;
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Offers completions for the text before the caret in the ASQL editor.</summary>
    public interface IAsqlCompletitionProvider
    {
        IEnumerable<string> GetCompletions(string textBeforeCaret);
    }
}
