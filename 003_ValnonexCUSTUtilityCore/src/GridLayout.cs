/*
 * Describes a grid layout as an ordered list of column definitions and turns them into a
 * select-list text. GetColumnStatements walks the columns in list order and gives each a unique
 * alias. It brackets aliases and expressions that need quoting, then joins the pieces with the
 * caller's separator.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    public class GridColumn
    {
        public GridLayoutKind Kind;
        public Guid FragmentId;

        public string ColumnExpression;
        public string TargetDisplayExpression;
        public string Asql;

        public string Alias;
        public string Caption;
        public string OrigCaption;
        public string Color;
        public string Format;
        public int Position;
        public GridColumnAlign Align;
        public GridColumnSorting Sorting;
        public bool UseColor;
        public bool UseImage;
        public Unit Width;
        public AttributeType AttributeType = default(AttributeType);

        public BaseExpression BaseExpression;
        public ObjectAttribute Attribute;

        public override string ToString()
        {
            // Shows Caption through CoalesceW with "??" as the fallback, followed by the attribute
            // type's short form in parentheses.
            return Strings.CoalesceW(Caption, "??") + " (" + AttributeType.ToShortString() + ")";
        }
    }

    public class GridLayout
    {
        public GridLayoutKind Kind;
        public Guid ObjectId;
        public Guid FragmentId;

        public string Name;
        public Guid ClassSchemaId;
        public string ClassSchemaName;
        public bool IsDefault;

        public List<GridColumn> Columns = new List<GridColumn>();

        public string ComboName;

        public override string ToString()
        {
            return Name + (IsDefault ? "* : " : " : ") + Columns.Count;
        }

        public string GetColumnStatements(string separator, GridExpressionEnding ending)
        {
            var list = new List<string>();
            // Aliases are compared case-insensitively, so "Name" and "NAME" count as the same.
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var index = 0; index < Columns.Count; index++)
            {
                var col = Columns[index];
                // The last fallback uses the one-based position padded to two digits: the first
                // column becomes Column01 and the twelfth Column12.
                var alias = Strings.CoalesceW(col.Caption, col.Alias, "Column" + (index + 1).ToString("D2"));
                var i = 1;
                var a = alias;
                // A taken alias gets a counter from 2 upward appended to the base alias, so a
                // third "Name" becomes "Name3" after "Name" and "Name2".
                while (used.Contains(a))
                {
                    var b = alias;
                    a = b + (++i);
                }
                used.Add(a);
                if (a.ContainsAny(' ', '-', '.', '+', '&', '\\', '/', 'Ä', 'Ö', 'Ü', 'ä', 'ö', 'ü', 'ß', '?', '*', '|')
                    || a.In(StringComparison.OrdinalIgnoreCase, DataLayerUtils.AsqlKeywords)
                )
                    a = "[" + a + "]";

                var expression = ending == GridExpressionEnding.Resolved ? col.Asql : col.ColumnExpression;
                if (expression.In(StringComparison.OrdinalIgnoreCase, DataLayerUtils.AsqlKeywords)) expression = "[" + expression + "]";
                // When the expression equals the alias, only the bracketed alias is emitted: a
                // column Price with caption Price gives "[Price]" rather than "Price AS Price".
                list.Add(!string.Equals(expression, a, StringComparison.OrdinalIgnoreCase) ? expression + " AS " + a : "[" + a.Trim('[', ']') + "]");
            }
            return list.Join(separator, StringSplitOptions.None);
        }
    }
}
