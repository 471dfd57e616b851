/*
 * Holds one calendar entry with its type and country codes and their display names.
 */
using System;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts
{
	public class CalendarEntryInfo
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public DateTime DateFrom { get; set; }

		public DateTime? DateTo { get; set; }

		[Service("SVMCalendarEntryPickupType")]
		public int CalendarEntryType { get; set; }

		public string CalendarEntryTypeName { get; set; }

		[Service("SPSLocationPickupCountry")]
		public int Country { get; set; }

		public string CountryName { get; set; }

		/// <summary>
		/// Derived, not stored: an entry with no DateTo counts as full-day, whatever time DateFrom
		/// holds.
		/// </summary>
		public bool FullDay => DateTo == null;
	}
}
