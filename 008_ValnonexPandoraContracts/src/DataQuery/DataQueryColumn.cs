/*
 * Describes one column of a data query: its identity, the expression it reads, how it is
 * displayed, searched and sorted, and its value type. The copy constructor duplicates a column
 * field by field. The two read-only string properties expose the value types as their enum member
 * names, and the search type falls back to the plain value type.
 */
using Valnonex.Services.Description.Contracts;
using System;
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.DataQuery
{
    public class DataQueryColumn
    {

        /// <summary>
        /// default(ColumnType) is the enum's zero value, so a new column's ValueType is whichever
        /// ColumnType member has the value 0.
        /// </summary>
        public DataQueryColumn() => this.ValueType = default(ColumnType);

        /// <summary>
        /// Copies each settable property from sourceColumn, which must not be null.
        /// TargetAttributePaths is an array, so only the reference is copied: both columns share
        /// one array, and changing its elements shows up in both.
        /// </summary>
        public DataQueryColumn(DataQueryColumn sourceColumn)
        {
            this.Id = sourceColumn.Id;
            this.Name = sourceColumn.Name;
            this.Expression = sourceColumn.Expression;
            this.Title = sourceColumn.Title;
            this.TitleType = sourceColumn.TitleType;
            this.IsSystem = sourceColumn.IsSystem;
            this.ReadOnly = sourceColumn.ReadOnly;
            this.DisplayType = sourceColumn.DisplayType;
            this.SearchDisplayType = sourceColumn.SearchDisplayType;
            this.Position = sourceColumn.Position;
            this.Alignment = sourceColumn.Alignment;
            this.Sorting = sourceColumn.Sorting;
            this.Visibility = sourceColumn.Visibility;
            this.Width = sourceColumn.Width;
            this.ValueType = sourceColumn.ValueType;
            this.SearchValueType = sourceColumn.SearchValueType;
            this.Format = sourceColumn.Format;
            this.IsArray = sourceColumn.IsArray;
            this.DisplayImage = sourceColumn.DisplayImage;
            this.Color = sourceColumn.Color;
            this.ColorType = sourceColumn.ColorType;
            this.ImageScript = sourceColumn.ImageScript;
            this.ColorScript = sourceColumn.ColorScript;
            this.IsKeyword = sourceColumn.IsKeyword;
            this.SearchExpression = sourceColumn.SearchExpression;
            this.SortingExpression = sourceColumn.SortingExpression;
            this.TargetAttributePaths = sourceColumn.TargetAttributePaths;
            this.Class = sourceColumn.Class;
            this.Attribute = sourceColumn.Attribute;
        }

        public string Attribute { get; set; }

        public string Class { get; set; }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public string Title { get; set; }
        public int TitleType { get; set; }
        public bool IsSystem { get; set; }
        public bool ReadOnly { get; set; }
        public DataQueryColumnDisplayType DisplayType { get; set; }
        public DataQueryColumnSearchDisplayType SearchDisplayType { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// DefaultValue only records -1 as metadata for serializers and designers and does not
        /// initialize the property, so a newly constructed column still starts with Alignment 0.
        /// </summary>
        [DefaultValue(-1)]
        public int Alignment { get; set; }

        /// <summary>
        /// As with Alignment, the -1 here is metadata only, so Sorting starts at 0 on a new column.
        /// </summary>
        [DefaultValue(-1)]
        public int Sorting { get; set; }

        public int Visibility { get; set; }
        public string Width { get; set; }
        /// <summary>
        /// Recomputed from ValueType on each read, giving the enum member's name.
        /// </summary>
        public string AttributeValueType { get { return this.ValueType.ToString(); } }
        /// <summary>
        /// Returns SearchValueType's name when it is set and AttributeValueType otherwise. For
        /// example, with SearchValueType null, both properties return the same name as ValueType;
        /// once SearchValueType is set, its own name wins here.
        /// </summary>
        public string AttributeSearchValueType { get { return this.SearchValueType.HasValue ? this.SearchValueType.Value.ToString() : this.AttributeValueType; } }
        public ColumnType ValueType { get; set; }
        public ColumnType? SearchValueType { get; set; }
        public bool IsArray { get; set; }
        public string Format { get; set; }
        public int DisplayImage { get; set; }
        public string Color { get; set; }
        public int? ColorType { get; set; }
        public string ImageScript { get; set; }
        public string ColorScript { get; set; }
        public bool IsKeyword { get; set; }
        public string SearchExpression { get; set; }
        public string SortingExpression { get; set; }
        public string[] TargetAttributePaths { get; set; }
    }
}
