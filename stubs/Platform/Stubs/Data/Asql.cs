// Stand-in for the application platform: translation of the platform's query forms (ASQL) to SQLite SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Stubs.Data
{
    /// <summary>
    /// Builds one SQL statement from a class (table), a column list, a where clause and an order, as
    /// the platform's data engine does. The caller's expressions are copied token by token; only
    /// column paths are translated (documented forms; anything else is passed to SQLite as written):
    /// <list type="bullet">
    /// <item><c>Col</c>, <c>[Col]</c>, <c>[Expression-ObjectID]</c>: a column of the class table (qualified with the
    ///   query's alias when the table has it; else left as written, e.g. a select alias).</item>
    /// <item><c>base.X</c>: X of the outermost query's row; <c>A.X</c>: X of the row of SUBQUERY alias A.</item>
    /// <item><c>T(Class).X</c>, <c>RelatedClass.X</c>, <c>Class.X</c> (Class not an attribute): X of the fragment of Class of the same object (LEFT JOIN on
    ///   [Expression-ObjectID]); <c>T(Class)[expr]</c>: expr evaluated on that fragment.</item>
    /// <item><c>UsedInTypeX</c>: the object's ID when the object is of type X (its row in the type table X), else NULL;
    ///   <c>UsedInTypeX.RelatedClass.Y</c> navigates on from there.</item>
    /// <item><c>Attr.X</c> / <c>Attr[expr]</c> (Attr a relation attribute): X (expr) of the target row, by the SchemaObjectAttribute row of Attr
    ///   (1:n through the column, n:m through the relation table); <c>Attr.ID</c> of a 1:n attribute is the column itself.</item>
    /// <item><c>SUBQUERY(Class AS A, expr, condition)</c>: a correlated sub-select (first value), <c>EXISTS(SUBQUERY(..))</c>
    ///   and <c>x IN SUBQUERY(..)</c> test all rows.</item>
    /// <item><c>Count(All|Distinct, expr)</c> (also Sum/Min/Max/Avg): the SQL aggregate; <c>A.*</c> counts rows.</item>
    /// <item><c>COMBINE(Class AS A, expr, condition)</c>: the values of expr over the rows, concatenated; <c>Cast(expr, type)</c>: CAST.</item>
    /// <item><c>Recursive(Attr).X</c>: X of every row of the same class reached by following the 1:n attribute Attr repeatedly
    ///   (to the target object's row of this class), the row itself included.</item>
    /// <item><c>JOIN(Class, L.a = R.b).X</c> / <c>JOIN(Class, L.a = R.b)[expr]</c>: LEFT JOIN on the given condition (L the
    ///   current row, R the joined one).</item>
    /// </list>
    /// Type-rooted queries (<see cref="SelectObject"/>) start at the type table row of one object (ID = object ID).
    /// </summary>
    public sealed class Asql
    {
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "AND", "OR", "NOT", "IS", "NULL", "IN", "LIKE", "AS", "CASE", "WHEN", "THEN", "ELSE", "END", "EXISTS",
            "BETWEEN", "DISTINCT", "ASC", "DESC", "SELECT", "FROM", "WHERE", "ESCAPE", "COLLATE", "ON", "BY",
            "ORDER", "GROUP", "HAVING", "UNION", "ALL", "TRUE", "FALSE", "NOCASE", "TOP", "LIMIT", "GLOB",
        };

        private static readonly HashSet<string> Aggregates = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "COUNT", "SUM", "MIN", "MAX", "AVG" };

        private sealed class Query
        {
            public string Table;
            public string Alias;
            public bool IsType;
            public Query Parent;
            public readonly List<string> Joins = new List<string>();
            public readonly Dictionary<string, Point> JoinCache = new Dictionary<string, Point>(StringComparer.OrdinalIgnoreCase);
            public Point Base => new Point { Alias = Alias, Table = Table, IsType = IsType, Owner = this };
        }

        private sealed class Point
        {
            public string Alias;
            public string Table;
            public bool IsType;
            public Query Owner;
            public string ObjectId => IsType ? Alias + ".[ID]" : Alias + ".[Expression-ObjectID]";
        }

        private enum Kind { Space, Str, Num, Ident, Bracket, Param, Op }

        private struct Token
        {
            public Kind Kind;
            public string Text;
            public override string ToString() => Text;
        }

        private int _joinCounter;
        private readonly Query _root;

        private Asql(string table, bool isType)
        {
            _root = new Query { Table = Unbracket(table), Alias = "base", IsType = isType };
        }

        // ---------------- public builders ----------------

        /// <summary>SELECT columns FROM class WHERE where ORDER BY order (LIMIT top).</summary>
        public static string Select(string table, string columns, string where, string orderBy = null, int top = 0, bool distinct = false, int skip = 0)
        {
            // a type's table (objects of the type, no [Expression-ObjectID]) is queried type-rooted
            var a = new Asql(table, IsTypeTable(table));
            return a.BuildSelect(columns, where, orderBy, top, distinct, skip, null);
        }

        private static bool IsTypeTable(string table)
        {
            string name = Unbracket(table);
            return SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(name, out _) && !SqlDb.Columns(name).Contains("Expression-ObjectID");
        }

        /// <summary>SELECT columns of one object of a type (the type table row ID = @__objectId).</summary>
        public static string SelectObject(string typeTable, string columns, string extraWhere = null)
        {
            var a = new Asql(typeTable, true);
            string where = "base.[ID] = @__objectId";
            return a.BuildSelect(columns, extraWhere, null, 0, false, 0, where);
        }

        public static string Count(string table, string where)
        {
            var a = new Asql(table, false);
            string w = a.Translate(where, a._root);
            return "SELECT COUNT(DISTINCT base.rowid) FROM " + a.From(a._root) + (string.IsNullOrWhiteSpace(w) ? "" : " WHERE " + w);
        }

        /// <summary>UPDATE class SET attributes = values (ASQL expressions "expr AS Attr") WHERE where.</summary>
        public static string Update(string table, string attributes, string values, string where)
        {
            string tableName = Unbracket(table);
            var attrs = SplitTopLevel(attributes ?? "").Select(s => Unbracket(s.Trim())).Where(s => s.Length > 0).ToList();
            var exprs = SplitTopLevel(values ?? "").Select(s => s.Trim()).ToList();
            var byName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var positional = new List<string>();
            foreach (string e in exprs)
            {
                string expr = e, alias = null;
                SplitAlias(e, out expr, out alias);
                if (alias != null) byName[alias] = expr; else positional.Add(expr);
            }
            var sets = new List<string>();
            for (int i = 0; i < attrs.Count; i++)
            {
                string expr = byName.TryGetValue(attrs[i], out string x) ? x : (i < positional.Count ? positional[i] : (i < exprs.Count ? exprs[i] : null));
                if (expr == null) throw new ArgumentException("No value given for attribute " + attrs[i]);
                var a = new Asql(tableName, false);
                string translated = a.Translate(expr, a._root);
                string q = Quote(tableName);
                sets.Add(Quote(attrs[i]) + " = " + (a._root.Joins.Count == 0 && !translated.Contains("base.")
                    ? translated
                    : "(SELECT " + translated + " FROM " + a.From(a._root) + " WHERE base.rowid = " + q + ".rowid)"));
            }
            var w = new Asql(tableName, false);
            string wt = w.Translate(where, w._root);
            return "UPDATE " + Quote(tableName) + " SET " + string.Join(", ", sets)
                + (string.IsNullOrWhiteSpace(wt) ? "" : " WHERE rowid IN (SELECT base.rowid FROM " + w.From(w._root) + " WHERE " + wt + ")");
        }

        public static string Delete(string table, string where)
        {
            string tableName = Unbracket(table);
            var w = new Asql(tableName, false);
            string wt = w.Translate(where, w._root);
            return "DELETE FROM " + Quote(tableName)
                + (string.IsNullOrWhiteSpace(wt) ? "" : " WHERE rowid IN (SELECT base.rowid FROM " + w.From(w._root) + " WHERE " + wt + ")");
        }

        /// <summary>Translates one expression against a class (for callers composing their own SQL).</summary>
        public static string Expression(string table, string expression, out string from)
        {
            var a = new Asql(table, false);
            string t = a.Translate(expression, a._root);
            from = a.From(a._root);
            return t;
        }

        // ---------------- building ----------------

        private string BuildSelect(string columns, string where, string orderBy, int top, bool distinct, int skip, string fixedWhere)
        {
            string cols = string.IsNullOrWhiteSpace(columns) ? "base.*" : Translate(columns, _root);
            string w = Translate(where, _root);
            string o = Translate(orderBy, _root);
            var sb = new StringBuilder("SELECT ");
            if (distinct) sb.Append("DISTINCT ");
            sb.Append(cols).Append(" FROM ").Append(From(_root));
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(fixedWhere)) conditions.Add(fixedWhere);
            if (!string.IsNullOrWhiteSpace(w)) conditions.Add("(" + w + ")");
            if (conditions.Count > 0) sb.Append(" WHERE ").Append(string.Join(" AND ", conditions));
            if (!string.IsNullOrWhiteSpace(o)) sb.Append(" ORDER BY ").Append(o);
            if (top > 0) sb.Append(" LIMIT ").Append(top);
            if (skip > 0) sb.Append(top > 0 ? "" : " LIMIT -1").Append(" OFFSET ").Append(skip);
            return sb.ToString();
        }

        private string From(Query q) => Quote(q.Table) + " AS " + q.Alias + (q.Joins.Count > 0 ? " " + string.Join(" ", q.Joins) : "");

        private string Translate(string expression, Query scope)
        {
            if (string.IsNullOrWhiteSpace(expression)) return expression;
            // Attr.=X (X of the relation's target, the form the service repository writes) is Attr.X
            expression = expression.Replace(".=", ".");
            var tokens = Tokenize(expression);
            return Emit(tokens, 0, tokens.Count, scope, scope.Base);
        }

        private string Emit(List<Token> t, int start, int end, Query scope, Point defaultPoint)
        {
            var sb = new StringBuilder();
            Token? prevSignificant = null, prevPrev = null;
            for (int i = start; i < end; i++)
            {
                Token tok = t[i];
                string emitted;
                if (tok.Kind == Kind.Space || tok.Kind == Kind.Str || tok.Kind == Kind.Num || tok.Kind == Kind.Param || tok.Kind == Kind.Op)
                {
                    emitted = tok.Kind == Kind.Str && tok.Text.StartsWith("#") ? "'" + tok.Text.Trim('#') + "'" : tok.Text;
                    sb.Append(emitted);
                    if (tok.Kind != Kind.Space) { prevPrev = prevSignificant; prevSignificant = tok; }
                    continue;
                }
                bool afterAs = prevSignificant.HasValue && prevSignificant.Value.Kind == Kind.Ident && prevSignificant.Value.Text.Equals("AS", StringComparison.OrdinalIgnoreCase);
                if (tok.Kind == Kind.Ident && Keywords.Contains(tok.Text) || afterAs)
                {
                    sb.Append(tok.Text);
                    prevPrev = prevSignificant; prevSignificant = tok;
                    continue;
                }
                int next = NextSignificant(t, i + 1, end);
                bool isCall = tok.Kind == Kind.Ident && next < end && t[next].Text == "(";
                if (isCall && tok.Text.Equals("COMBINE", StringComparison.OrdinalIgnoreCase))
                {
                    int close = Matching(t, next, end);
                    sb.Append(SubQuery(t, next + 1, close, scope, false, true, "group_concat({0}, '')"));
                    prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Op, Text = ")" };
                    i = close;
                    continue;
                }
                if (isCall && tok.Text.Equals("CAST", StringComparison.OrdinalIgnoreCase))
                {
                    int close = Matching(t, next, end);
                    var args = SplitArgs(t, next + 1, close);
                    if (args.Count == 2)
                    {
                        // ASQL Cast(expr, type)
                        string type = string.Concat(args[1].Select(x => x.Text)).Trim().ToLowerInvariant();
                        string sqlType = type == "int" || type == "integer" || type == "long" || type == "bool" || type == "boolean" ? "INTEGER" : type == "float" || type == "double" || type == "decimal" ? "REAL" : "TEXT";
                        sb.Append("CAST(").Append(Emit(args[0], 0, args[0].Count, scope, defaultPoint)).Append(" AS ").Append(sqlType).Append(")");
                        prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Op, Text = ")" };
                        i = close;
                        continue;
                    }
                }
                if (isCall && Aggregates.Contains(tok.Text))
                {
                    // ASQL aggregate form Count(All|Distinct, expr); alias.* counts rows
                    int close = Matching(t, next, end);
                    var args = SplitArgs(t, next + 1, close);
                    string first = string.Concat(args[0].Select(x => x.Text)).Trim();
                    if (args.Count == 1 && first.EndsWith(".*"))
                    {
                        sb.Append(tok.Text.ToUpperInvariant()).Append("(*)");
                        prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Op, Text = ")" };
                        i = close;
                        continue;
                    }
                    if (args.Count == 2 && (first.Equals("ALL", StringComparison.OrdinalIgnoreCase) || first.Equals("DISTINCT", StringComparison.OrdinalIgnoreCase)))
                    {
                        string arg = string.Concat(args[1].Select(x => x.Text)).Trim();
                        string inner = arg.EndsWith("*") ? "*" : Emit(args[1], 0, args[1].Count, scope, defaultPoint);
                        sb.Append(tok.Text.ToUpperInvariant()).Append('(').Append(first.Equals("DISTINCT", StringComparison.OrdinalIgnoreCase) && inner != "*" ? "DISTINCT " : "").Append(inner).Append(')');
                        prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Op, Text = ")" };
                        i = close;
                        continue;
                    }
                }
                if (isCall && tok.Text.Equals("SUBQUERY", StringComparison.OrdinalIgnoreCase))
                {
                    int close = Matching(t, next, end);
                    bool bare = prevSignificant.HasValue && prevSignificant.Value.Text == "(" && prevPrev.HasValue
                        && (prevPrev.Value.Text.Equals("EXISTS", StringComparison.OrdinalIgnoreCase) || prevPrev.Value.Text.Equals("IN", StringComparison.OrdinalIgnoreCase));
                    bool inTest = prevSignificant.HasValue && prevSignificant.Value.Text.Equals("IN", StringComparison.OrdinalIgnoreCase);
                    sb.Append(SubQuery(t, next + 1, close, scope, bare, inTest || bare));
                    prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Op, Text = ")" };
                    i = close;
                    continue;
                }
                if (isCall && !tok.Text.Equals("T", StringComparison.OrdinalIgnoreCase) && !tok.Text.Equals("JOIN", StringComparison.OrdinalIgnoreCase))
                {
                    sb.Append(tok.Text);
                    prevPrev = prevSignificant; prevSignificant = tok;
                    continue;
                }
                // a column path
                int after;
                sb.Append(Path(t, i, end, scope, defaultPoint, out after));
                prevPrev = prevSignificant; prevSignificant = new Token { Kind = Kind.Ident, Text = "path" };
                i = after - 1;
            }
            return sb.ToString();
        }

        private string SubQuery(List<Token> t, int start, int end, Query outer, bool bare, bool allRows, string aggregate = null)
        {
            var args = SplitArgs(t, start, end);
            if (args.Count < 2) throw new FormatException("ASQL: SUBQUERY needs (Class AS Alias, Expression[, Condition])");
            var head = args[0].Where(x => x.Kind != Kind.Space).ToList();
            string cls = head[0].Kind == Kind.Bracket ? head[0].Text.Substring(1, head[0].Text.Length - 2) : head[0].Text;
            string alias = head.Count >= 3 ? Unbracket(head[2].Text) : head.Count == 2 ? Unbracket(head[1].Text) : "_s" + (++_joinCounter);
            var q = new Query { Table = cls, Alias = alias, Parent = outer };
            string expr = Emit(args[1], 0, args[1].Count, q, q.Base);
            string cond = args.Count > 2 ? Emit(args[2], 0, args[2].Count, q, q.Base) : null;
            if (aggregate != null) expr = string.Format(aggregate, expr);
            string sql = "SELECT " + expr + " FROM " + From(q) + (string.IsNullOrWhiteSpace(cond) ? "" : " WHERE " + cond) + (allRows ? "" : " LIMIT 1");
            return bare ? sql : "(" + sql + ")";
        }

        private string Path(List<Token> t, int i, int end, Query scope, Point defaultPoint, out int after)
        {
            // read the segments: name | [name] | T(Class) | JOIN(Class, cond) | Recursive(Attr)
            var segs = new List<(string kind, string text, List<Token> cond)>();
            int k = i;
            while (k < end)
            {
                Token tok = t[k];
                if (tok.Kind == Kind.Ident && (tok.Text.Equals("T", StringComparison.OrdinalIgnoreCase) || tok.Text.Equals("JOIN", StringComparison.OrdinalIgnoreCase) || tok.Text.Equals("Recursive", StringComparison.OrdinalIgnoreCase))
                    && k + 1 < end && t[NextSignificant(t, k + 1, end)].Text == "(")
                {
                    int open = NextSignificant(t, k + 1, end);
                    int close = Matching(t, open, end);
                    var args = SplitArgs(t, open + 1, close);
                    string cls = string.Concat(args[0].Where(x => x.Kind != Kind.Space).Select(x => x.Text));
                    segs.Add((tok.Text.ToUpperInvariant(), Unbracket(cls), args.Count > 1 ? args[1] : null));
                    k = close + 1;
                }
                else if (tok.Kind == Kind.Ident || tok.Kind == Kind.Bracket)
                {
                    segs.Add(("N", tok.Kind == Kind.Bracket ? tok.Text.Substring(1, tok.Text.Length - 2) : tok.Text, null));
                    k++;
                }
                else break;
                if (k < end && t[k].Text == "." && k + 1 < end && (t[k + 1].Kind == Kind.Ident || t[k + 1].Kind == Kind.Bracket)) { k++; continue; }
                break;
            }
            after = k;
            Point cur = defaultPoint;
            int s = 0;
            if (segs.Count > 1 && segs[0].kind == "N")
            {
                Point named = FindAlias(scope, segs[0].text);
                if (named != null) { cur = named; s = 1; }
            }
            for (; s < segs.Count - 1; s++)
            {
                var seg = segs[s];
                // Attr.ID of a 1:n attribute is the column itself
                if (seg.kind == "N" && s == segs.Count - 2 && segs[s + 1].kind == "N" && segs[s + 1].text.Equals("ID", StringComparison.OrdinalIgnoreCase)
                    && IsPlainReference(cur, seg.text))
                    return cur.Alias + "." + Quote(seg.text);
                cur = Navigate(cur, seg.kind, seg.text, seg.cond);
            }
            var last = segs[segs.Count - 1];
            if (last.kind != "N")
            {
                Point p = Navigate(cur, last.kind, last.text, last.cond);
                // T(Class)[expr] / JOIN(..)[expr]: an expression on that row
                if (after < end && t[after].Kind == Kind.Bracket)
                {
                    string inner = t[after].Text.Substring(1, t[after].Text.Length - 2);
                    var innerTokens = Tokenize(inner);
                    after++;
                    return "(" + Emit(innerTokens, 0, innerTokens.Count, scope, p) + ")";
                }
                return p.Alias + ".[ID]";
            }
            // Attr[expr]: an expression on the row the relation attribute points at
            if (after < end && t[after].Kind == Kind.Bracket && FindAttribute(cur.Table, last.text)?.TargetClassName != null)
            {
                Point p = Navigate(cur, "N", last.text, null);
                string inner = t[after].Text.Substring(1, t[after].Text.Length - 2);
                var innerTokens = Tokenize(inner);
                after++;
                return "(" + Emit(innerTokens, 0, innerTokens.Count, scope, p) + ")";
            }
            return Column(cur, last.text, segs.Count > 1 || s > 0);
        }

        private string Column(Point cur, string name, bool qualified)
        {
            var columns = SqlDb.Columns(cur.Table);
            if (columns.Contains(name)) return cur.Alias + "." + Quote(name);
            if (name.StartsWith("UsedInType", StringComparison.OrdinalIgnoreCase) && name.Length > 10)
                return Navigate(cur, "N", name, null).Alias + ".[ID]";
            if (name.StartsWith("Related", StringComparison.OrdinalIgnoreCase) && SPSDataEngineSchemaReader.ObjectClasses.Contains(name.Substring(7)))
                return Navigate(cur, "N", name, null).Alias + ".[ID]";
            if (!qualified && columns.Count > 0 && cur.Alias == cur.Owner.Alias) return Quote(name);
            return cur.Alias + "." + Quote(name);
        }

        private bool IsPlainReference(Point cur, string attribute)
        {
            if (!SqlDb.Columns(cur.Table).Contains(attribute)) return false;
            var attr = FindAttribute(cur.Table, attribute);
            return attr == null || (attr.RelationTable == null && (attr.TargetColumn == null || attr.TargetColumn.Equals("ID", StringComparison.OrdinalIgnoreCase)));
        }

        private static ObjectAttribute FindAttribute(string table, string attribute)
        {
            if (SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(table, out ObjectClass c) && c.AttributeTable.TryGetValue(attribute, out ObjectAttribute a))
                return a;
            return null;
        }

        private Point FindAlias(Query scope, string name)
        {
            if (name.Equals("base", StringComparison.OrdinalIgnoreCase))
            {
                Query q = scope;
                while (q.Parent != null) q = q.Parent;
                return q.Base;
            }
            for (Query q = scope; q != null; q = q.Parent)
                if (q.Alias.Equals(name, StringComparison.OrdinalIgnoreCase)) return q.Base;
            return null;
        }

        private Point Navigate(Point cur, string kind, string name, List<Token> cond)
        {
            string key = cur.Alias + "|" + kind + "|" + name + "|" + (cond == null ? "" : string.Concat(cond.Select(x => x.Text)));
            Query owner = cur.Owner;
            if (owner.JoinCache.TryGetValue(key, out Point cached)) return cached;
            string alias = "_j" + (++_joinCounter);
            Point p;
            if (kind == "T" || kind == "N" && name.StartsWith("Related", StringComparison.OrdinalIgnoreCase) && SPSDataEngineSchemaReader.ObjectClasses.Contains(name.Substring(7)))
            {
                string cls = kind == "T" ? name : name.Substring(7);
                p = new Point { Alias = alias, Table = cls, Owner = owner };
                owner.Joins.Add("LEFT JOIN " + Quote(cls) + " AS " + alias + " ON " + alias + ".[Expression-ObjectID] = " + cur.ObjectId);
            }
            else if (kind == "RECURSIVE")
            {
                // the rows of this class reached by following the 1:n attribute again and again (this row included)
                ObjectAttribute attr = FindAttribute(cur.Table, name);
                if (attr == null || attr.TargetClassName == null || attr.RelationTable != null)
                    throw new InvalidOperationException("ASQL: cannot follow " + cur.Table + ".Recursive(" + name + "): no 1:n SchemaObjectAttribute row for it");
                string t = Quote(cur.Table), next = "(SELECT g.[Expression-ObjectID] FROM " + Quote(attr.TargetClassName) + " AS g WHERE g." + Quote(attr.TargetColumn ?? "ID") + " = c." + Quote(name) + ")";
                p = new Point { Alias = alias, Table = cur.Table, Owner = owner };
                owner.Joins.Add("LEFT JOIN (WITH RECURSIVE r(origin, id) AS (SELECT [ID], [ID] FROM " + t + " UNION SELECT r.origin, n.[ID] FROM r JOIN " + t + " AS c ON c.[ID] = r.id JOIN "
                    + t + " AS n ON n.[Expression-ObjectID] = " + next + ") SELECT origin, id FROM r) AS " + alias + "r ON " + alias + "r.origin = " + cur.Alias + ".[ID] LEFT JOIN " + t + " AS " + alias + " ON " + alias + ".[ID] = " + alias + "r.id");
            }
            else if (kind == "JOIN")
            {
                p = new Point { Alias = alias, Table = name, Owner = owner };
                string on = EmitJoinCondition(cond, cur, p);
                owner.Joins.Add("LEFT JOIN " + Quote(name) + " AS " + alias + " ON " + on);
            }
            else if (name.StartsWith("UsedInType", StringComparison.OrdinalIgnoreCase) && !SqlDb.Columns(cur.Table).Contains(name))
            {
                string type = name.Substring(10);
                p = new Point { Alias = alias, Table = type, IsType = true, Owner = owner };
                owner.Joins.Add("LEFT JOIN " + Quote(type) + " AS " + alias + " ON " + alias + ".[ID] = " + cur.ObjectId);
            }
            else
            {
                ObjectAttribute attr = FindAttribute(cur.Table, name);
                if ((attr == null || attr.TargetClassName == null) && !SqlDb.Columns(cur.Table).Contains(name) && SPSDataEngineSchemaReader.ObjectClasses.Contains(name))
                {
                    // Class.X: the fragment of that class of the same object, as T(Class).X
                    p = new Point { Alias = alias, Table = name, Owner = owner };
                    owner.Joins.Add("LEFT JOIN " + Quote(name) + " AS " + alias + " ON " + alias + ".[Expression-ObjectID] = " + cur.ObjectId);
                    owner.JoinCache[key] = p;
                    return p;
                }
                // R.X of an n:m relation table: its column X holds the IDs of the relation's target class
                ObjectAttribute viaTable = attr == null ? SPSDataEngineSchemaReader.ObjectClasses.SelectMany(c => c.AttributeTable)
                    .FirstOrDefault(a => Unbracket(cur.Table).Equals(a.RelationTable, StringComparison.OrdinalIgnoreCase) && name.Equals(a.RelationTargetColumn, StringComparison.OrdinalIgnoreCase)) : null;
                if (viaTable != null)
                {
                    p = new Point { Alias = alias, Table = viaTable.TargetClassName, Owner = owner };
                    owner.Joins.Add("LEFT JOIN " + Quote(viaTable.TargetClassName) + " AS " + alias + " ON " + alias + "." + Quote(viaTable.TargetColumn ?? "ID") + " = " + cur.Alias + "." + Quote(name));
                    owner.JoinCache[key] = p;
                    return p;
                }
                if (attr == null || attr.TargetClassName == null)
                    throw new InvalidOperationException("ASQL: cannot follow " + cur.Table + "." + name + ": no SchemaObjectAttribute row with a target class for it");
                p = new Point { Alias = alias, Table = attr.TargetClassName, Owner = owner };
                string targetColumn = Quote(attr.TargetColumn ?? "ID");
                if (attr.RelationTable != null)
                {
                    string rel = "_r" + _joinCounter;
                    owner.Joins.Add("LEFT JOIN " + Quote(attr.RelationTable) + " AS " + rel + " ON " + rel + "." + Quote(attr.Name) + " = " + cur.Alias + ".[ID]");
                    owner.Joins.Add("LEFT JOIN " + Quote(attr.TargetClassName) + " AS " + alias + " ON " + alias + "." + targetColumn + " = " + rel + "." + Quote(attr.RelationTargetColumn ?? "ID"));
                }
                else
                    owner.Joins.Add("LEFT JOIN " + Quote(attr.TargetClassName) + " AS " + alias + " ON " + alias + "." + targetColumn + " = " + cur.Alias + "." + Quote(attr.Name));
            }
            owner.JoinCache[key] = p;
            return p;
        }

        private string EmitJoinCondition(List<Token> cond, Point left, Point right)
        {
            var q = new Query { Table = right.Table, Alias = right.Alias, Parent = null };
            var sb = new StringBuilder();
            for (int i = 0; i < cond.Count; i++)
            {
                Token tok = cond[i];
                if (tok.Kind == Kind.Ident && (tok.Text == "L" || tok.Text == "R") && i + 2 < cond.Count && cond[i + 1].Text == ".")
                {
                    Point p = tok.Text == "L" ? left : right;
                    Token col = cond[i + 2];
                    string name = col.Kind == Kind.Bracket ? col.Text.Substring(1, col.Text.Length - 2) : col.Text;
                    if (name.Equals("ObjectID", StringComparison.OrdinalIgnoreCase) && !SqlDb.Columns(p.Table).Contains(name)) sb.Append(p.ObjectId);
                    else sb.Append(p.Alias).Append('.').Append(Quote(name));
                    i += 2;
                }
                else sb.Append(tok.Text);
            }
            return sb.ToString();
        }

        // ---------------- tokens ----------------

        private static List<Token> Tokenize(string s)
        {
            var list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                Kind kind;
                if (char.IsWhiteSpace(c)) { while (j < s.Length && char.IsWhiteSpace(s[j])) j++; kind = Kind.Space; }
                else if (c == '\'')
                {
                    while (j < s.Length) { if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') j += 2; else { j++; break; } } else j++; }
                    kind = Kind.Str;
                }
                else if (c == 'N' && j < s.Length && s[j] == '\'' ) { i++; continue; }
                else if (c == '#' && j < s.Length && char.IsDigit(s[j]))
                {
                    int close = s.IndexOf('#', j);
                    j = close < 0 ? s.Length : close + 1;
                    kind = Kind.Str;
                }
                else if (c == '[')
                {
                    int depth = 1;
                    while (j < s.Length && depth > 0) { if (s[j] == '[') depth++; else if (s[j] == ']') depth--; j++; }
                    kind = Kind.Bracket;
                }
                else if (char.IsDigit(c)) { while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++; kind = Kind.Num; }
                else if (char.IsLetter(c) || c == '_') { while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++; kind = Kind.Ident; }
                else if (c == '@' || c == ':' && j < s.Length && char.IsLetter(s[j])) { while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_')) j++; kind = Kind.Param; }
                else
                {
                    if ((c == '<' || c == '>' || c == '!' || c == '|') && j < s.Length && (s[j] == '=' || s[j] == '>' || s[j] == '|')) j++;
                    kind = Kind.Op;
                }
                list.Add(new Token { Kind = kind, Text = s.Substring(i, j - i) });
                i = j;
            }
            return list;
        }

        private static int NextSignificant(List<Token> t, int i, int end)
        {
            while (i < end && t[i].Kind == Kind.Space) i++;
            return i;
        }

        private static int Matching(List<Token> t, int open, int end)
        {
            int depth = 0;
            for (int i = open; i < end; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") { depth--; if (depth == 0) return i; }
            }
            throw new FormatException("ASQL: unbalanced parentheses");
        }

        private static List<List<Token>> SplitArgs(List<Token> t, int start, int end)
        {
            var result = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            for (int i = start; i < end; i++)
            {
                if (t[i].Text == "(") depth++;
                else if (t[i].Text == ")") depth--;
                else if (t[i].Text == "," && depth == 0) { result.Add(new List<Token>()); continue; }
                result[result.Count - 1].Add(t[i]);
            }
            return result;
        }

        /// <summary>Splits a list at the commas outside parentheses, brackets and strings.</summary>
        public static List<string> SplitTopLevel(string s)
        {
            var tokens = Tokenize(s);
            return SplitArgs(tokens, 0, tokens.Count).Select(a => string.Concat(a.Select(x => x.Text))).ToList();
        }

        /// <summary>"expr AS alias" into its parts (alias null when there is none).</summary>
        public static void SplitAlias(string item, out string expression, out string alias)
        {
            var tokens = Tokenize(item).Where(x => true).ToList();
            int depth = 0;
            for (int i = tokens.Count - 1; i >= 0; i--)
            {
                if (tokens[i].Text == ")") depth++;
                else if (tokens[i].Text == "(") depth--;
                else if (depth == 0 && tokens[i].Kind == Kind.Ident && tokens[i].Text.Equals("AS", StringComparison.OrdinalIgnoreCase))
                {
                    expression = string.Concat(tokens.Take(i).Select(x => x.Text)).Trim();
                    alias = Unbracket(string.Concat(tokens.Skip(i + 1).Select(x => x.Text)).Trim());
                    return;
                }
            }
            expression = item.Trim();
            alias = null;
        }

        public static string Unbracket(string name)
        {
            name = (name ?? string.Empty).Trim();
            return name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']' ? name.Substring(1, name.Length - 2) : name;
        }

        public static string Quote(string name) => "[" + Unbracket(name).Replace("]", "]]") + "]";
    }
}
