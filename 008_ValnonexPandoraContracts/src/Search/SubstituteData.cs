/*
 * Describes where search results come from: a table, search columns, a filter, sort columns and a
 * description template, plus which source columns fill the standard result fields.
 */
using System.Linq;

namespace Valnonex.Pandora.Contracts.Search
{
    public class SubstituteData
    {
        public string ObjectIdColumn { get; set; }
        public string TitleColumn { get; set; }
        public string DescriptionColumn { get; set; }
        public string Description1Column { get; set; }
        public string Description2Column { get; set; }
        public string RatingColumn { get; set; }
        public string StatusColumn { get; set; }
        public string ImageColumn { get; set; }
        public string TimeStampColumn { get; set; }

        /// <summary>
        /// Joins "column as field" pairs for the non-blank columns in fixed order: TitleColumn
        /// "Name" and ImageColumn "Pic" give "Name as Title, Pic as Image", and all blank gives an
        /// empty string.
        /// </summary>
        public string Columns => string.Join(", ", new[] {
            ("ObjectId", ObjectIdColumn),
            ("Title", TitleColumn),
            ("Description", DescriptionColumn),
            ("Description1", Description1Column),
            ("Description2", Description2Column),
            ("Rating", RatingColumn),
            ("Status", StatusColumn),
            ("Image", ImageColumn),
            ("TimeStamp", TimeStampColumn)
    }.Where(c => !string.IsNullOrWhiteSpace(c.Item2)).Select(c => $"{c.Item2} as {c.Item1}"));

        public string Table { get; set; }
        public string[] SearchColumns { get; set; }
        public string FilterExpression { get; set; }
        public string DescriptionTemplate { get; set; }
        public string DateSortColumn { get; set; }
        public string TitleSortColumn { get; set; }

        /// <summary>
        /// This parameterless constructor sets nothing, so every property starts null.
        /// </summary>
        public SubstituteData() { }
    }
}
