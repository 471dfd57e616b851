/*
 * Holds a control's metadata as a JSON contract: identity, display texts, category, XSLT strings,
 * its property descriptors and its styles. Callers find a property through the name indexer. Copy
 * builds a new descriptor whose property list is rebuilt from per-property copies, while the other
 * arrays stay shared. The widget-type flags are read and written through their own JSON converter
 * and start as All.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlDescriptor
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }
        public string Description { get; set; }

        public bool IgnoreOnDropping { get; set; }

        public int CategoryId { get; set; }

        public string Category { get; set; }

        public string ModelBindingProperty { get; set; }

        public string Icon { get; set; }

        public string DesignerView { get; set; }
        public string BodyXslt { get; set; }
        public string PropertiesXslt { get; set; }

        public string TagName { get; set; }
        public ControlPropertyDescriptor[] Properties { get; set; }

        /// <summary>
        /// Gets property descriptor by name.
        /// </summary>
        /// <param name="name">Property name.</param>
        /// <returns>Property descriptor.</returns>
        public ControlPropertyDescriptor this[string name]
        {
            // Matches names with case-sensitive ordinal equality and returns the first match, or
            // null when none matches. Properties must be set, since FirstOrDefault throws on a
            // null source.
            get => Properties.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Serialization of this value goes through SupportedWidgetTypeConverter instead of the
        /// default enum handling.
        /// </summary>
        [JsonConverter(typeof(SupportedWidgetTypeConverter))]
        public SupportedWidgetType SupportedWidgetTypes { get; set; } = SupportedWidgetType.All;

        public string[] Inherits { get; set; }

        /// <summary>
        /// Starts at 100, the same default ControlPropertyDescriptor uses for its own Position.
        /// </summary>
        public int Position { get; set; } = 100;

        public bool Hidden { get; set; }

        public bool NonVisual { get; set; }

        public bool CustomTemplate { get; set; }

        /// <summary>
        ///     Id of the widget to which this descriptor belongs to.
        /// </summary>
        public Guid WidgetId { get; set; }

        public ControlDescriptorStyle[] Styles { get; set; }

        /// <summary>
        /// Properties gets a new array of per-property copies, so Properties must not be null.
        /// Inherits and Styles are assigned as the same array instances, so changing an element
        /// through one descriptor shows in the other.
        /// </summary>
        public ControlDescriptor Copy()
        {
            return new ControlDescriptor
            {
                Name = Name,
                Id = Id,
                Properties = Properties.Select(s => s.Copy()).ToArray(),
                Description = Description,
                Title = Title,
                Position = Position,
                SupportedWidgetTypes = SupportedWidgetTypes,
                BodyXslt = BodyXslt,
                CategoryId = CategoryId,
                Category = Category,
                CustomTemplate = CustomTemplate,
                DesignerView = DesignerView,
                Hidden = Hidden,
                Icon = Icon,
                IgnoreOnDropping = IgnoreOnDropping,
                Inherits = Inherits,
                ModelBindingProperty = ModelBindingProperty,
                NonVisual = NonVisual,
                PropertiesXslt = PropertiesXslt,
                TagName = TagName,
                WidgetId = WidgetId,
                Styles = Styles
            };
        }
    }

    public class ControlDescriptorStyle
    {
        public Guid Id { get; set; }
        public Guid ControlDescriptorId { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> StyleParts { get; set; }
    }
}
