using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Valnonex.Common;
using Valnonex.DataLayer.Common;
using talnerex.SPS.DataLayer;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    /// <summary>
    /// Checks a filter template of a SQL data query and writes it as the condition over the query's rows (alias R):
    /// the template may name the query's result columns, its parameters (@Name), literals, comparisons,
    /// AND / OR / NOT / IS [NOT] NULL / IN / LIKE / BETWEEN, parentheses and a few scalar functions; anything else
    /// (a second statement, a comment, a sub-select, another name) is refused.
    /// </summary>
    public class SqlDataQueryValidator
    {
        /// <summary>
        /// Matching ignores case, so 'and' passes as well; ESCAPE lets a LIKE pattern name its
        /// escape character.
        /// </summary>
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "AND", "OR", "NOT", "IS", "NULL", "IN", "LIKE", "BETWEEN", "ESCAPE"
        };

        /// <summary>
        /// A name counts as a call only when the next token is '('; any other name followed by '('
        /// is refused.
        /// </summary>
        private static readonly HashSet<string> Functions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "LOWER", "UPPER", "TRIM", "LTRIM", "RTRIM", "COALESCE", "ISNULL", "IFNULL", "LEN", "LENGTH", "GETDATE", "GETUTCDATE"
        };

        /// <summary>
        /// Two-character operators come first because Tokenize takes the first entry that matches
        /// at the current position, so '&lt;=' wins over '&lt;'. '.' is split off as its own token
        /// so GetColumns can reach the last part of a dotted name, but ParseExpression refuses it.
        /// </summary>
        private static readonly string[] Operators = { "<>", "!=", "<=", ">=", "||", "=", "<", ">", "+", "-", "*", "/", "%", "(", ")", ",", "." };

        /// <summary>A checked template: its tokens, the column tokens marked.</summary>
        public class SqlFilterExpression
        {
            /// <summary>
            /// Column tokens hold the bare name without brackets; GetSql writes them as R.[Name]
            /// and writes every other token as it stands.
            /// </summary>
            internal readonly List<(string Text, bool IsColumn)> Tokens = new List<(string Text, bool IsColumn)>();
        }

        /// <summary>The result columns of the query (its outermost select list, by alias or last name); null when it selects * (any name is a column then).</summary>
        public string[] GetColumns(string sqlText)
        {
            // Example: SELECT a, b AS c, COUNT(x) n FROM t yields a, c and n; the comma inside
            // COUNT( ) does not split the item because it sits at depth 1.
            List<string> tokens = Tokenize(sqlText);
            // start stays -1 until the first SELECT at depth 0, so a parenthesised select ahead of
            // it is skipped.
            int depth = 0, start = -1;
            var items = new List<List<string>> { new List<string>() };
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                if (t == "(") depth++;
                else if (t == ")") depth--;
                if (start < 0)
                {
                    if (depth == 0 && t.Equals("SELECT", StringComparison.OrdinalIgnoreCase)) start = i + 1;
                    continue;
                }
                // The list ends at FROM, ORDER or UNION at depth 0, or at the end of the text.
                if (depth == 0 && (t.Equals("FROM", StringComparison.OrdinalIgnoreCase) || t.Equals("ORDER", StringComparison.OrdinalIgnoreCase) || t.Equals("UNION", StringComparison.OrdinalIgnoreCase))) break;
                if (depth == 0 && t == ",") items.Add(new List<string>());
                else items[items.Count - 1].Add(t);
            }

            var columns = new List<string>();
            // Empty items, such as the one left by a trailing comma, are dropped.
            foreach (List<string> item in items.Where(i => i.Count > 0))
            {
                // A star as the last token, as in * or t.*, lets every name through; null signals
                // this.
                if (item[item.Count - 1] == "*") return null;
                string last = item[item.Count - 1];
                // Only the last token counts: for b AS c or t.c it is c. An item ending in ')' or
                // in a literal has no name and adds nothing.
                if (IsName(last)) columns.Add(Unbracket(last));
            }
            return columns.ToArray();
        }

        public SqlFilterExpression ParseExpression(string template, string[] columns, AsqlParameterCollection parameters)
        {
            // The raw text is checked, so these sequences are refused even inside a quoted
            // literal.
            if (template.Contains(";") || template.Contains("--") || template.Contains("/*"))
                throw Refused(template);
            // Names are normalised to one leading '@' and compared without case, so the keys 'Id'
            // and '@id' both allow @ID in the template.
            var names = new HashSet<string>(parameters.Select(p => "@" + p.Key.TrimStart('@')), StringComparer.OrdinalIgnoreCase);
            // Null columns (select *) let any plain name through as a column.
            var knownColumns = columns == null ? null : new HashSet<string>(columns, StringComparer.OrdinalIgnoreCase);
            var expression = new SqlFilterExpression();
            List<string> tokens = Tokenize(template);
            int depth = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                string t = tokens[i];
                // call marks a token that is followed by '(', which tells a function apart from a
                // column name.
                bool call = i + 1 < tokens.Count && tokens[i + 1] == "(";
                if (t == "(") depth++;
                // A ')' with no open '(' is refused at once; an unclosed '(' is caught after the
                // loop.
                if (t == ")" && --depth < 0) throw Refused(template);
                // The order of tests matters. Literals (quoted, or starting with a digit),
                // operators other than '.' and keywords come first, so a keyword is never read as
                // a column. Then come parameters, which must be given, then listed functions in
                // call position, then names that are known columns, which are stored unbracketed.
                if (t.StartsWith("'") || char.IsDigit(t[0]) || Operators.Contains(t) && t != "." || Keywords.Contains(t))
                    expression.Tokens.Add((t, false));
                else if (t.StartsWith("@"))
                    expression.Tokens.Add(names.Contains(t) ? (t, false) : throw new PandoraException("SqlFilterParameterNotDefined", "The filter names the parameter {0}, which is not given", t));
                else if (call && Functions.Contains(t))
                    expression.Tokens.Add((t, false));
                else if (!call && IsName(t) && (knownColumns == null || knownColumns.Contains(Unbracket(t))))
                    expression.Tokens.Add((Unbracket(t), true));
                else
                    throw Refused(template);
            }
            if (depth != 0) throw Refused(template);
            return expression;
        }

        /// <summary>The condition (columns as R.[Name], list parameters spread to one parameter per item), no prefix, and the binding of the parameters it names.</summary>
        public (string, string, Action<DbCommand>) GetSql(SqlFilterExpression expression, AsqlParameterCollection parameters)
        {
            // Keys are normalised as in ParseExpression, so the template's @Name finds its value.
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> p in parameters) values["@" + p.Key.TrimStart('@')] = p.Value;

            var sql = new StringBuilder();
            // bound keeps name/value pairs in the order they first appear; the returned action
            // adds them to the command.
            var bound = new List<KeyValuePair<string, object>>();
            for (int i = 0; i < expression.Tokens.Count; i++)
            {
                (string text, bool isColumn) = expression.Tokens[i];
                // Tokens are joined by single spaces, e.g. LOWER ( R.[Name] ) = @n.
                if (sql.Length > 0) sql.Append(' ');
                if (isColumn) sql.Append("R.[").Append(text).Append(']');
                else if (text.StartsWith("@") && values.TryGetValue(text, out object value) && value is IEnumerable items && !(value is string))
                {
                    // A parameter whose value is a non-string enumerable becomes one parameter per
                    // item, named with _0, _1 and so on. With @ids = {3, 5}, R.[Id] IN @ids
                    // becomes R.[Id] IN (@ids_0, @ids_1), bound to 3 and 5.
                    string[] spread = items.Cast<object>().Select((item, n) =>
                    {
                        bound.Add(new KeyValuePair<string, object>(text + "_" + n, item));
                        return text + "_" + n;
                    }).ToArray();
                    // When the template already has '(' before the parameter, as in IN (@ids), the
                    // list goes in without extra parentheses.
                    bool inList = i > 0 && expression.Tokens[i - 1].Text == "(";
                    // An empty list becomes NULL, so IN (NULL) matches no row.
                    string list = spread.Length == 0 ? "NULL" : string.Join(", ", spread);
                    sql.Append(inList ? list : "(" + list + ")");
                }
                else
                {
                    // A scalar parameter is bound once, even when the template names it several
                    // times.
                    if (text.StartsWith("@") && bound.TrueForAll(b => b.Key != text)) bound.Add(new KeyValuePair<string, object>(text, values[text]));
                    sql.Append(text);
                }
            }

            // The second element is always an empty string.
            return (sql.ToString(), string.Empty, command =>
            {
                foreach (KeyValuePair<string, object> p in bound) command.AddParameter(p.Key, p.Value);
            });
        }

        private static PandoraException Refused(string template) =>
            new PandoraException("SqlFilterTemplateRefused", "For security reason the filter `{0}` has been rejected", template);

        private static bool IsName(string token) =>
            token.StartsWith("[") || (char.IsLetter(token[0]) || token[0] == '_') && token.All(c => char.IsLetterOrDigit(c) || c == '_');

        /// <summary>
        /// Drops the first and last characters of a bracketed name: [Order Date] gives Order Date.
        /// </summary>
        private static string Unbracket(string name) => name.StartsWith("[") ? name.Substring(1, name.Length - 2) : name;

        /// <summary>
        /// Whitespace only separates tokens. A word (letters, digits, '_', '@') that starts with a
        /// digit also takes '.', so 1.5 stays one token.
        /// </summary>
        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            for (int i = 0; i < text.Length;)
            {
                char c = text[i];
                int j = i + 1;
                if (char.IsWhiteSpace(c)) { i++; continue; }
                // A quoted literal runs to the next lone single quote. A doubled '' is stepped
                // over as part of the literal, so 'O''Neil' is one token, and an unclosed literal
                // runs to the end of the text.
                if (c == '\'')
                {
                    while (j < text.Length && (text[j] != '\'' || j + 1 < text.Length && text[j + 1] == '\'' && ++j > 0)) j++;
                    j = Math.Min(j + 1, text.Length);
                }
                else if (c == '[') j = text.IndexOf(']', i) < 0 ? text.Length : text.IndexOf(']', i) + 1;
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '@') { while (j < text.Length && (char.IsLetterOrDigit(text[j]) || text[j] == '_' || text[j] == '.' && char.IsDigit(c))) j++; }
                else j = i + (Operators.FirstOrDefault(o => string.CompareOrdinal(text, i, o, 0, o.Length) == 0)?.Length ?? 1);
                // A bracketed name runs through ']' or to the end of the text. Anything else takes
                // the first matching operator at i or one character, so an unknown character such
                // as '#' becomes a token of its own, which ParseExpression refuses.
                tokens.Add(text.Substring(i, j - i));
                i = j;
            }
            return tokens;
        }
    }
}
