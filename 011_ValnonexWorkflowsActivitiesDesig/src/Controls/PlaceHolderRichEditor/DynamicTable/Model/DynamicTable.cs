using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Valnonex.Common;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    /// <summary>
    /// A table in a localized text whose rows come from a query: the data definition, its filter
    /// and the columns. Tables are stored after the text's HTML inside a CustomData element.
    /// </summary>
    public class DynamicTable
    {
        public const string IdPrefix = "TableID_";

        /// <summary>Matches the CustomData element that carries the serialized tables.</summary>
        public static readonly Regex RegDynamicTablesData = new Regex(@"(?<=<CustomData>).*(?=</CustomData>)", RegexOptions.Singleline);

        /// <summary>Matches the whole CustomData element, to cut it off the visible HTML.</summary>
        public static readonly Regex RegReplcaeDynamicTablesData = new Regex(@"<CustomData>.*</CustomData>", RegexOptions.Singleline);

        public DynamicTable()
        {
            ID = Guid.NewGuid();
            IsWidth100 = true;
            BorderThikness = 1;
            BorderColor = Colors.Black;
            ObjectWhereExpression = new ObjectExpression();
        }

        public Guid ID { get; set; }

        /// <summary>The text the data cells carry to find their table, "TableID_" plus the id.</summary>
        public string IDWithPrefix => IdPrefix + ID;

        public string ShemaObjectName { get; set; }

        public ObjectExpression ObjectWhereExpression { get; set; }

        public List<DynamicColumn> DynamicColumns { get; set; } = new List<DynamicColumn>();

        public bool IsWidth100 { get; set; }

        public double Width { get; set; }

        public double BorderThikness { get; set; }

        public Color BorderColor { get; set; }

        public double RowHeaderHeight { get; set; }

        public double RowDataHeight { get; set; }

        /// <summary>Removes the CustomData element with the tables from an HTML text.</summary>
        public static string ReplaceCustomData(string html)
        {
            return html == null ? null : RegReplcaeDynamicTablesData.Replace(html, string.Empty);
        }

        public static List<DynamicTable> DeserializeCustomDataWithTables(string customData)
        {
            return SerializationManager.DeserializeFromString<List<DynamicTable>>(customData);
        }

        /// <summary>
        /// Gives the filter's parameters a prefix of their own ("TableID_" plus the id), so the
        /// parameters of several tables in one text do not collide.
        /// </summary>
        public void MakeWhereParametersUnique()
        {
            if (ObjectWhereExpression != null && !(ObjectWhereExpression.ParametersPrefix ?? string.Empty).StartsWith(IDWithPrefix))
                ObjectWhereExpression.ParametersPrefix = IDWithPrefix + (ObjectWhereExpression.ParametersPrefix ?? string.Empty);
        }

        /// <summary>Undoes MakeWhereParametersUnique after loading.</summary>
        public void RemoveTableIDFromWhereParameters()
        {
            var prefix = ObjectWhereExpression?.ParametersPrefix;
            if (prefix != null && prefix.StartsWith(IDWithPrefix))
                ObjectWhereExpression.ParametersPrefix = prefix.Substring(IDWithPrefix.Length);
        }

        public DynamicTable Clone()
        {
            var clone = (DynamicTable)MemberwiseClone();
            clone.ID = Guid.NewGuid();
            clone.DynamicColumns = DynamicColumns.Select(c => (DynamicColumn)c.Clone()).ToList();
            clone.ObjectWhereExpression = ObjectWhereExpression == null ? null : new ObjectExpression(ObjectWhereExpression.ParametersPrefix)
            {
                ExpressionTemplate = ObjectWhereExpression.ExpressionTemplate,
                Parameters = ObjectWhereExpression.Parameters.ToList()
            };
            return clone;
        }
    }
}
