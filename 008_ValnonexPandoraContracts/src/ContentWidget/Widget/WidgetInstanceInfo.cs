using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget;

public class WidgetInstanceInfo : IEquatable<WidgetInstanceInfo>
{

    public Guid? Id { get; set; }

    public string Title { get; set; }

    public string TitleEn { get; set; }

    public int Priority { get; set; }

    public bool Hidden { get; set; }


    public int Width { get; set; }


    public int Height { get; set; }


    public string Configuration { get; set; }


    public Dictionary<string, string>Localization { get; set; }

    public string Customization { get; set; }

    public Guid Widget { get; set; }

    public Guid? Owner { get; set; }

    public Guid? NavigationItem { get; set; }

    public bool IsEditable { get; set; }

	/// <summary>
	/// Indicates whether the current object is equal to another object of the same type.
	/// </summary>
	/// <param name="other">An object to compare with this object.</param>
	/// <returns>
	/// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
	/// </returns>
	public bool Equals(WidgetInstanceInfo? other)
	{
		if (other == null)
		{
			return false;
		}

		if (ReferenceEquals(this, other))
		{
			return true;
		}

		// Only Title, Configuration and Priority are compared, so instances that differ in Id,
		// size, Hidden, owner or localization still count as equal. string.Equals is ordinal, and
		// two null strings are equal.
		return string.Equals(Title, other.Title) && string.Equals(Configuration, other.Configuration) && Priority == other.Priority;
	}
}
