/*
 * Configures a list widget over a data query and filter expression, with flags that enable grid,
 * tile, list, calendar and board views, column names used for calendar events, and optional red,
 * yellow and green filters with titles. GetEntityTypes turns the Entities array into one
 * comma-separated string.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Valnonex.Pandora.Contracts.ContentWidget;

namespace Valnonex.Pandora.Contracts
{
	public class ContentWidgetList : ContentWidgetBase
	{
		public ContentWidgetList()
		{
			WidgetType = ContentWidgetType.List;
		}

		public Guid DataQueryId { get; set; }

		public string FilterExpression { get; set; }

		/// <summary>
		/// The attribute only declares -1 for serializers and designers; a new instance still
		/// starts with DefaultView 0.
		/// </summary>
		[DefaultValue(-1)]
		public int DefaultView { get; set; }

		public bool AutoRefreshInGridEnabled { get; set; }

	    public bool ActivateContextInGlobalSearchByDefault { get; set; }

	    public bool GridViewEnabled { get; set; }

		public bool TileViewEnabled { get; set; }

		public bool ListViewEnabled { get; set; }

		public bool CalendarViewEnabled { get; set; }

		public bool BoardViewEnabled { get; set; }

        public bool BoardDragAndDropEnabled { get; set; }

        public ContentWidgetEntity[] Entities { get; set; }

		public string CalendarSubjectField { get; set; }

		public string CalendarDefaultView { get; set; }

		public string CalendarExtraDimensionImageColumn { get; set; }

		public string CalendarItemColorColumn { get; set; }

		public string CalendarExtraDimensionRelation { get; set; }

		public string CalendarDescriptionField { get; set; }

		public string CalendarEventIsWholeDayColumn { get; set; }

		public string CalendarEventIsReadOnlyColumn { get; set; }

		public string CalendarEventIsBackgroundColumn { get; set; }

		public string CalendarStartDateField { get; set; }

		public bool ShowDayView { get; set; }

		public bool ShowWeekView { get; set; }

		public bool ShowMonthView { get; set; }

		public bool GroupByExtraDimension { get; set; }
		
		public string DefaultBoardGroupingAttribute { get; set; }

		public string CalendarEndDateField { get; set; }

		public bool CalendarShowHolidays { get; set; }

		/// <summary>
		/// Null or empty Entities gives null, not an empty string. Otherwise names are joined with
		/// a bare comma in array order, so entities named Task and Issue give "Task,Issue"; a null
		/// name becomes an empty segment.
		/// </summary>
		public string GetEntityTypes()
		{
			return Entities?.Length > 0 ? string.Join(",", Entities.Select(ent => ent.Name).ToArray()) : null;

		}

		public bool LoadOnlyFilteredData { get; set; }

		public bool Archived { get; set; }


		public bool IsMultiFragment { get; set; }

		public Guid? RedFilter { get; set; }

		public Guid? YellowFilter { get; set; }

		public Guid? GreenFilter { get; set; }

		public string RedTitle { get; set; }

		public string YellowTitle { get; set; }

		public string GreenTitle { get; set; }

		public bool ShowArchivedDataToggle { get; set; }
	}
}
