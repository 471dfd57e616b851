/*
 * A layout tree node holding named properties and child items, with a deep-copy constructor and
 * typed lookups that find a property by name and convert its value.
 */
using System;
using System.Linq;

namespace Valnonex.Pandora.Contracts
{
	public class LayoutItem : LayoutItemBase
	{
		public LayoutItem()
		{
		}

		/// <summary>
		/// A null origin leaves all members at their defaults. Nested copies use copyItems true, so
		/// the whole subtree is duplicated; with copyItems false Items stays null rather than
		/// sharing origin's array, and a null child is copied as an empty item.
		/// </summary>
		public LayoutItem(LayoutItem origin, bool copyItems = true)
		{
			if (origin == null)
			{
				return;
			}

			Id = origin.Id;
			Name = origin.Name;
			ControlName = origin.ControlName;
			if (copyItems)
				Items = origin.Items?.Select(it => new LayoutItem(it)).ToArray();
			Properties = origin.Properties?.Select(it => new LayoutItemProperty(it)).ToArray();
			Type = origin.Type;
			IsSystem = origin.IsSystem;
		}

		public string Name { get; set; }

		public string ControlName { get; set; }

		public bool IsSystem { get; set; }

		public int Type { get; set; }

		public LayoutItem[] Items { get; set; }

		public override string ToString()
		{
			return ControlName + ": " + Name + ". Type: " + (LayoutItemType)Type;
		}

		public void AddProperty(LayoutItemProperty property)
		{
			// Builds a new array with the property appended; a null Properties counts as empty,
			// and no existing name is checked.
			var props = new System.Collections.Generic.List<LayoutItemProperty>(Properties ?? new LayoutItemProperty[0]) { property };
            Properties = props.ToArray();
		}

	    public LayoutItemProperty GetProperty(string name)
	    {
            // Names match case-insensitively and the first match wins, so a property appended
            // later under an existing name is never returned.
            return Properties?.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

	    public object GetPropertyValue(string name)
	    {
	        var property = GetProperty(name);
	        return property?.Value;
	    }

		public string GetString(string name, string defaultValue)
		{
		    return 	GetString(name) 
                ?? defaultValue;
		}

        public string GetString(string name)
	    {
	        object propertyValue = GetPropertyValue(name);
	        return propertyValue?.ToString();
	    }

        public int GetIntProperty(string name, int defaultValue)
	    {
	        return GetIntProperty(name) 
                ?? defaultValue;
	    }

	    public int? GetIntProperty(string name)
	    {
	        var propertyValue = GetPropertyValue(name);
	        // Parses the value's text, so "12" gives 12 while "abc" or a missing property gives
	        // null.
	        return propertyValue != null && int.TryParse(propertyValue.ToString(), out var result) ? (int?)result : null;
	    }

	    public bool? GetBoolProperty(string name)
	    {
	        var propertyValue = GetPropertyValue(name);
	        return propertyValue != null && bool.TryParse(propertyValue.ToString(), out var result) ? (bool?)result : null;
	    }
	}
}
