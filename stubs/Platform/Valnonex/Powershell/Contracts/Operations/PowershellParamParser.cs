// Stand-in for the application platform.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valnonex.Powershell.Contracts.Operations
{
    /// <summary>
    /// Reads the first param(...) block of a script: each top-level, comma-separated entry is one
    /// parameter ($Name), its type the last plain [Type] before the name, its location the
    /// [Location("...")] annotation (default Query), mandatory when [Parameter(Mandatory=$true)].
    /// </summary>
    public class PowershellParamParser : IPowershellParamParser
    {
        public PowershellParamParser(string script)
        {
            Parameters = Parse(script ?? string.Empty);
        }

        public IReadOnlyList<(string Name, string Type, string Location, bool Mandatory)> Parameters { get; }

        private static List<(string, string, string, bool)> Parse(string script)
        {
            var result = new List<(string, string, string, bool)>();
            Match start = Regex.Match(script, @"\bparam\s*\(", RegexOptions.IgnoreCase);
            if (!start.Success) return result;
            var entries = new List<string>();
            int depth = 1, from = start.Index + start.Length;
            for (int i = from; i < script.Length && depth > 0; i++)
            {
                char c = script[i];
                if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
                if (depth == 0 || (c == ',' && depth == 1))
                {
                    entries.Add(script.Substring(from, i - from));
                    from = i + 1;
                }
            }

            foreach (string entry in entries)
            {
                Match name = Regex.Matches(entry, @"\$(\w+)").Cast<Match>().LastOrDefault(m => !m.Groups[1].Value.Equals("true", System.StringComparison.OrdinalIgnoreCase)
                    && !m.Groups[1].Value.Equals("false", System.StringComparison.OrdinalIgnoreCase));
                if (name == null) continue;
                string head = entry.Substring(0, name.Index);
                string type = Regex.Matches(head, @"\[\s*([\w\.]+(?:\[\])?)\s*\](?!\s*\()").Cast<Match>().LastOrDefault()?.Groups[1].Value;
                string location = Regex.Match(head, @"\[\s*Location\s*\(\s*['""]?\s*(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
                bool mandatory = Regex.IsMatch(head, @"Mandatory\s*(=\s*\$true)?\s*[,)]", RegexOptions.IgnoreCase);
                result.Add((name.Groups[1].Value, type, location.Length == 0 ? "Query" : location, mandatory));
            }

            return result;
        }
    }
}
