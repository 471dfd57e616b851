/*
 * Describes a widget through its id, category, image, title, minimum size and display and data
 * flags. The constructor sets the inherited WidgetType to ContentWidgetType.Widget, so every
 * instance is tagged as a widget without the caller setting it.
 */
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget;

public class WidgetInfo : ContentWidgetBase
{
    public WidgetInfo()
    {
        WidgetType = ContentWidgetType.Widget;
    }

    public Guid WidgetId { get; set; }

    public Guid Category { get; set; }

    public string CategoryName { get; set; }

    public string Image { get; set; }

    public string Title { get; set; }

    public int MinHeight { get; set; }

    public int MinWidth { get; set; }

    public bool Hidden { get; set; }

    public bool InteractiveFilter { get; set; }

    public bool DatasetRelated { get; set; }
}
