/*
 * Names one property of a named control within a named view of the widget that WidgetId
 * identifies.
 */
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Template
{
    public class ContentWidgetViewControlPath
    {
        public Guid WidgetId { get; set; }
        public string ViewName { get; set; }
        public string ControlName { get; set; }
        public string PropertyName { get; set; }
    }
}
