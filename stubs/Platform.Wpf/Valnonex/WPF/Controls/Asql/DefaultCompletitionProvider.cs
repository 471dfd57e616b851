// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Data.Asql;
namespace Valnonex.WPF.Controls.Asql
{
    /// <summary>Completes the word before the caret with data definition names starting with it.</summary>
    public class DefaultCompletitionProvider : IAsqlCompletitionProvider
    {
        private readonly IAsqlMetadataProvider _metadataProvider;

        public DefaultCompletitionProvider(IAsqlMetadataProvider metadataProvider)
        {
            _metadataProvider = metadataProvider;
        }

        public IEnumerable<string> GetCompletions(string textBeforeCaret)
        {
            var word = Regex.Match(textBeforeCaret ?? string.Empty, @"[\w-]*$").Value;
            return _metadataProvider.LoadDataDefinitions()
                                    .Select(d => d.Name)
                                    .Where(n => n != null && n.StartsWith(word, StringComparison.OrdinalIgnoreCase))
                                    .ToList();
        }
    }
}
