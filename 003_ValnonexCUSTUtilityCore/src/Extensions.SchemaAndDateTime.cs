/*
 * Extension helpers for the SPS schema and data layer, DataRow, TimeSpan and DateTime. The schema
 * helpers order a class's attributes in three tiers: names the caller lists come first, then the
 * rest by GetAttributeSortOrder, then by name. Other schema helpers format an attribute's model
 * description and build display labels. The data-layer helpers read, group and create fragments of
 * an SPSObject, and load a class into a DataTable. The date helpers pass null through on nullable
 * values, clamp to the SQL datetime range, truncate to a tick resolution, and convert to Unix time
 * and to a packed decimal timestamp and back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Principal;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema;
using Schema = talnerex.SPS.DataLayer.Schema;

namespace Valnonex.CUSTUtility.Core {
	public static partial class Extensions {
		// SPSSchema Extension
		public static SortedList<string, SPSAttribute> SortedAttributes(this SPSClass cls) {
			// The key comparer ignores case, and the indexer assignment below overwrites, so
			// attributes whose names differ only in case collapse to the last one enumerated.
			SortedList<string, SPSAttribute> list = new SortedList<string, SPSAttribute>(StringComparer.OrdinalIgnoreCase);
			foreach (SPSAttribute attribute in cls.AttributeCollection)
				list[attribute.Name] = attribute;
			return list;
		}

        /// <summary>
        /// The comparer treats a non-negative IndexOf result as a listed name. With firstColumns
        /// {"Name","ID"}, Name sorts before ID, and both sort before any unlisted attribute.
        /// Unlisted attributes sort by GetAttributeSortOrder ascending, and equal orders fall back
        /// to a case-insensitive name compare. With no firstColumns, only the last two tiers apply.
        /// </summary>
        public static SPSAttribute[] SortedAttributes(this SPSClass cls, params string[] firstColumns){
			var list = new PairList<SPSAttribute, double>();
			foreach (SPSAttribute attribute in cls.AttributeCollection)
				list.Add(attribute, GetAttributeSortOrder(attribute));
			list.Sort((a, b) => {
				int pa = IndexOf(firstColumns, a.First.Name, StringComparison.OrdinalIgnoreCase);
				int pb = IndexOf(firstColumns, b.First.Name, StringComparison.OrdinalIgnoreCase);
				if (pa >= 0 && pb >= 0)
					return pa.CompareTo(pb);
				if (pa >= 0)
					return -1;
				if (pb >= 0)
					return 1;
				int c = a.Second.CompareTo(b.Second);
				if(c == 0)
					c = string.Compare(a.First.Name, b.First.Name, StringComparison.OrdinalIgnoreCase);
				return c;
			});
			return list.Select(a => a.First).ToArray();
		}
		/// <summary>
		/// Uses the same three-tier ordering as SortedAttributes, but returns the pairs themselves,
		/// so callers also see the numeric sort value used for the middle tier.
		/// </summary>
		public static Pair<SPSAttribute, double>[] SortedAttributesOrder(this SPSClass cls, params string[] firstColumns) {
			var list = new PairList<SPSAttribute, double>();
			foreach (SPSAttribute attribute in cls.AttributeCollection)
				list.Add(attribute, GetAttributeSortOrder(attribute));
			list.Sort((a, b) => {
				int pa = IndexOf(firstColumns, a.First.Name, StringComparison.OrdinalIgnoreCase);
				int pb = IndexOf(firstColumns, b.First.Name, StringComparison.OrdinalIgnoreCase);
				if (pa >= 0 && pb >= 0)
					return pa.CompareTo(pb);
				if (pa >= 0)
					return -1;
				if (pb >= 0)
					return 1;
				int c = a.Second.CompareTo(b.Second);
				if (c == 0)
					c = string.Compare(a.First.Name, b.First.Name, StringComparison.OrdinalIgnoreCase);
				return c;
			});
			Pair<SPSAttribute, double>[] result = list.ToArray();
			return result;
		}
		/// <summary>
		/// Uses the same ordering, except that ties on sort order are broken by the display name
		/// for the given lcid rather than by the attribute name.
		/// </summary>
		public static SPSAttribute[] SortedAttributesByDisplayName(this SPSClass cls, int lcid = 0x09, params string[] firstColumns) {
			var list = new PairList<SPSAttribute, double>();
			foreach (SPSAttribute attribute in cls.AttributeCollection)
				list.Add(attribute, GetAttributeSortOrder(attribute));
			list.Sort((a, b) => {
				int pa = IndexOf(firstColumns, a.First.Name, StringComparison.OrdinalIgnoreCase);
				int pb = IndexOf(firstColumns, b.First.Name, StringComparison.OrdinalIgnoreCase);
				if (pa >= 0 && pb >= 0)
					return pa.CompareTo(pb);
				if (pa >= 0)
					return -1;
				if (pb >= 0)
					return 1;
				int c = a.Second.CompareTo(b.Second);
				if (c == 0)
					c = string.Compare(a.First.DisplayNameLCID[lcid], b.First.DisplayNameLCID[lcid], StringComparison.OrdinalIgnoreCase);
				return c;
			});
			return list.Select(a => a.First).ToArray();
		}

		// SPSDataEngine Extension
		public static FragmentRequestExtension AddOrderExtension(this FragmentRequestBase request, params string[] orderBy) => 
			request.AddExtension(new FragmentRequestExtensionOrdered(0, 0, orderBy));
		/// <summary>
		/// The count and start values go unchanged into FragmentRequestExtensionOrdered; the
		/// overload without them passes 0 for both.
		/// </summary>
		public static FragmentRequestExtension AddOrderExtension(this FragmentRequestBase request, int count, int start, params string[] orderBy) => 
			request.AddExtension(new FragmentRequestExtensionOrdered(count, start, orderBy));
		/// <summary>
		/// The cast makes the FragmentRequestBase AddExtension the one that receives the ordered
		/// extension for a report request.
		/// </summary>
		public static FragmentRequestExtension AddOrderExtension(this FragmentRequestReport request, params string[] orderBy) => 
			((FragmentRequestBase)request).AddExtension(new FragmentRequestExtensionOrdered(0, 0, orderBy));
		public static FragmentRequestExtension AddOrderExtension(this FragmentRequestReport request, int count, int start, params string[] orderBy) => 
			((FragmentRequestBase)request).AddExtension(new FragmentRequestExtensionOrdered(count, start, orderBy));
		// System.Data Extension
		public static bool IsDeletedOrDetached(this DataRow row) => row.RowState == DataRowState.Deleted || row.RowState == DataRowState.Detached;

		// talnerex.SPS.DataLayer.Schema Extension
		public static string GetSvAttributeModelInfo(this Schema.SPSAttribute attribute) {
			// Replace strips every "Type" from the enum name. A not-null ChoiceType of length 50
			// with default "A" that is Localized yields "Choice 50, not-null, 'A', localizable". A
			// DecimalType with precision 18 and scale 2 starts "Decimal 18.2".
			string modelInfo = attribute.AttributeValueType.ToString().Replace("Type", "");
			if ((attribute.AttributeValueType == Schema.AttributeType.StringType || attribute.AttributeValueType == Schema.AttributeType.ChoiceType) && attribute.AttributeLength > 0) //StringType or ChoiceType?
				modelInfo = modelInfo + " " + attribute.AttributeLength.ToString();
			if (attribute.AttributeValueType == Schema.AttributeType.DecimalType) //DecimalType?
				modelInfo = modelInfo + " " + attribute.Precision.ToString() + "." + attribute.Scale.ToString();
			if (attribute.AllowNull == Schema.AttributeAllowNull.NotNull) //Is it a mandatory field?
				modelInfo = modelInfo + ", not-null";
			// A default is written only if it is neither null nor DBNull and its text is not
			// blank; invariant culture keeps numbers formatted the same on every machine locale.
			if (!(attribute.DefaultValue == null || attribute.DefaultValue is DBNull)) { // Is there a default value?
				string value = Convert.ToString(attribute.DefaultValue, CultureInfo.InvariantCulture);
				if (!string.IsNullOrWhiteSpace(value))
					modelInfo = modelInfo + ", '" + value + "'";
			}
			if (attribute.LanguageDependent == Schema.LanguageDependent.Localized) //Is the field localizable?
				modelInfo = modelInfo + ", localizable";
			return modelInfo;
		}

		// talnerex.SPS.DataLayer Extension
		public static List<DataRow> GetFragments(this SPSObject spsObject, string className) {
			List<DataRow> result = new List<DataRow>();
			// Reads the fragment count first, then fetches each fragment by position; a count of
			// zero yields an empty list.
			int index = spsObject.GetFragmentCount(className);
			for (int i = 0; i < index; i++)
				result.Add(spsObject[className, i]);
			return result;
		}
		/// <summary>
		/// The result maps class name to that class's fragments. Classes come from IncludedClasses
		/// for the object's type with CardinalitySelection.All, and classes without fragments get
		/// no entry at all.
		/// </summary>
		public static SortedList<string, List<DataRow>> GetGroupedFragments(this SPSObject spsObject) {
			SortedList<string, List<DataRow>> result = new SortedList<string, List<DataRow>>();
			var type = SPSDataEngineSchemaReader.ObjectTypes[spsObject.TypeID];
			foreach(var tClass in IncludedClasses(type, CardinalitySelection.All)) {
				int count = spsObject.GetFragmentCount(tClass.Name);
				if(count > 0) {
					List<DataRow> cls = new List<DataRow>();
					for (int index = 0; index < count; index++)
						cls.Add(spsObject[tClass.Name, index]);
					result[tClass.Name] = cls;
				}
			}
			return result;
		}

		public static string GetDisplayExpression(this Schema.SPSType type, bool reload = false) => DataLayerUtils.GetTypeDisplayExpression(type, reload);
		public static string GetDisplayExpression(this Schema.Internal.ObjectType type, bool reload = false) => DataLayerUtils.GetTypeDisplayExpression(type, reload);
		public static string GetDisplayExpression(this SPSClass cls, bool reload = false) => DataLayerUtils.GetClassDisplayExpression(cls, reload);
		public static string GetDisplayExpression(this Schema.Internal.ObjectClass cls, bool reload = false) => DataLayerUtils.GetClassDisplayExpression(cls, reload);
		/// <summary>
		/// If attribute is null, both operands become null and concatenation yields just the
		/// separator.
		/// </summary>
		public static string FullName(this Schema.Internal.ObjectAttribute attribute, string separator = ".") => attribute?.BelongsToSchemaObjectClass.Name + separator + attribute?.Name;
		public static string FullName(this Schema.SPSAttribute attribute, string separator = ".") {
			// The class name comes from the reader attribute found by ID, not from the
			// SPSAttribute instance itself.
			var at = SPSDataEngineSchemaReader.GetReaderAttribute(attribute.ID);
			return at.BelongsToClass + separator + attribute.Name;

		}

		/// <summary>
		/// The two overloads judge simplicity differently: one by a simple-type base class, the
		/// other by the class type being Enumeration or EnumerationElement.
		/// </summary>
		public static bool IsSimpleType(this Schema.SPSType type) => type.SimpleTypeBaseClass != null;
		public static bool IsSimpleType(this Schema.Internal.ObjectType type) => type.SchemaObjectClass.ClassType.In(Schema.ObjectClassType.Enumeration, Schema.ObjectClassType.EnumerationElement);

        public static DataTable SimpleLoad(this Schema.Internal.ObjectClass cls, ColumnSelectOption option, string whereClause, params string[] columns) {
			// The requested columns are joined with commas into one string; an empty columns array
			// gives an empty string.
			var request = new FragmentRequestReport(cls.ID, string.Join(",", columns)) {
				ColumnSelectOption = option,
				Where = whereClause
			};
			// The value returned by Load is discarded; the caller gets the first table of the
			// request's DataSet.
			_ = request.Load();
			return request.DataSet.Tables[0];
        }

		public static SPSObject CreateObject(this Schema.SPSType objectType) => ObjectRequest.CreateObject(objectType.ID);
        public static SPSObject CreateObject(this Schema.Internal.ObjectType objectType) => ObjectRequest.CreateObject(objectType.ID);

		public static Guid GetClassID(this string className) => SPSDataEngineSchemaReader.ClassGetIDFromName(className);
		public static Guid GetTypeID(this string typeName) => SPSDataEngineSchemaReader.TypeGetIDFromName(typeName);


		/// <summary>
		/// With DisplayName "Customer" and Name "CUST" the result is "Customer (CUST)". A blank
		/// DisplayName, or one equal to Name ignoring case, returns the CoalesceW choice of the two
		/// instead, so the name is never shown twice.
		/// </summary>
		public static string DisplayAndName(this Schema.Internal.BasicSchemaPublicClass cls) {
			if (string.IsNullOrWhiteSpace(cls.DisplayName) || string.Equals(cls.DisplayName, cls.Name, StringComparison.OrdinalIgnoreCase))
				return Strings.CoalesceW(cls.DisplayName, cls.Name);
			return cls.DisplayName + " (" + cls.Name + ")";
		}
		public static string DisplayAndName(this SPSClass cls) {
			if (string.IsNullOrWhiteSpace(cls.DisplayName) || string.Equals(cls.DisplayName, cls.Name, StringComparison.OrdinalIgnoreCase))
				return Strings.CoalesceW(cls.DisplayName, cls.Name);
			return cls.DisplayName + " (" + cls.Name + ")";
		}
		public static string DisplayAndName(this Schema.SPSType type) {
			if (string.IsNullOrWhiteSpace(type.DisplayName) || string.Equals(type.DisplayName, type.Name, StringComparison.OrdinalIgnoreCase))
				return Strings.CoalesceW(type.DisplayName, type.Name);
			return type.DisplayName + " (" + type.Name + ")";
		}
		public static string DisplayOrName(this Schema.Internal.ObjectClass cls) => Strings.CoalesceW(cls.DisplayName, cls.Name);
		public static string DisplayOrName(this SPSClass cls) => Strings.CoalesceW(cls.DisplayName, cls.Name);
		public static string DisplayOrName(this Schema.Internal.ObjectType type) => Strings.CoalesceW(type.DisplayName, type.Name);
		public static string DisplayOrName(this Schema.SPSType type) => Strings.CoalesceW(type.DisplayName, type.Name);
		public static string DisplayOrName(this Schema.Internal.ObjectAttribute attr) => Strings.CoalesceW(attr.DisplayName, attr.Name);
		public static string DisplayOrName(this Schema.SPSAttribute attr) => Strings.CoalesceW(attr.DisplayName, attr.Name);

		/// <summary>
		/// The fragment is added to the object only after every field is set. If creation,
		/// assignment or adding throws, the catch fills Message and Exception on the same result;
		/// Data may then hold a fragment that was created but never added.
		/// </summary>
		public static GenericResult<DataRow> CreateFragment(this SPSObject obj, string fragmentClassName, params (string name, object value)[] fields) {
			GenericResult<DataRow> result = new GenericResult<DataRow>(true, null);
			try {
				result.Data = obj.CreateFragment(fragmentClassName);
				foreach ((string name, object value) in fields) {
					result.Data[name] = value;
				}
				obj.AddFragment(fragmentClassName, result.Data);
				return result;
			} catch (Exception ex) {
				result.Message = "Fragment could not be created and assigned field values.";
				result.Exception = ex;
				return result;
			}
		}

		/// <summary>
		/// JavaScript Date months count from zero, so 1 is subtracted from the month; March (3) is
		/// written as 2. A month override is decremented too, so it must be given 1-based. Each
		/// override replaces only its own component.
		/// </summary>
		public static string JsNewDate(this DateTime value, int? year = null, int? month = null, int? day = null,
			int? hour = null, int? minute = null, int? second = null, int? millisecond = null) => string.Format(
			"new Date({0},{1},{2},{3},{4},{5},{6})"
			, year ?? value.Year
			, (month ?? value.Month) - 1
			, day ?? value.Day
			, hour ?? value.Hour
			, minute ?? value.Minute
			, second ?? value.Second
			, millisecond ?? value.Millisecond
		);
		#region System.TimeSpan
		/// <summary>
		/// Only the Hours, Minutes, Seconds and Milliseconds components are used, so whole days are
		/// not shown. Zero parts are skipped: 1 hour, 0 minutes and 5 seconds gives "1h 5s", and a
		/// zero span joins an empty list.
		/// </summary>
		public static string ToString(this TimeSpan timeSpan, bool showMilliseconds) {
			List<string> list = new List<string>();
			if (timeSpan.Hours > 0)
				list.Add(timeSpan.Hours.ToString() + "h");
			if (timeSpan.Minutes > 0)
				list.Add(timeSpan.Minutes.ToString() + "m");
			if (timeSpan.Seconds > 0)
				list.Add(timeSpan.Seconds.ToString() + "s");
			if (showMilliseconds && timeSpan.Milliseconds > 0)
				list.Add(timeSpan.Milliseconds.ToString() + "ms");
			return Join(list, " ", StringSplitOptions.None);
		}
		#endregion
		#region NUllable DateTime
		// Add extensions based on System.DateTime that always return the original value if it's a null value.
		// e.g. in that case Date is null and we try adding 1 month; if we return new Date(0) that would be 1970/01/01 +1month;
		//		by returning null we have the option of setting the value to getDate().addMonths(1);

		public static DateTime? Add(this DateTime? dateTime, TimeSpan value) => dateTime == null ? default(DateTime?) : dateTime.Value.Add(value);
		public static DateTime? AddDays(this DateTime? dateTime, double value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddDays(value);
		public static DateTime? AddHours(this DateTime? dateTime, double value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddHours(value);
		public static DateTime? AddMilliseconds(this DateTime? dateTime, double value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddMilliseconds(value);
		public static DateTime? AddMinutes(this DateTime? dateTime, double value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddMinutes(value);
		public static DateTime? AddMonths(this DateTime? dateTime, int value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddMonths(value);
		public static DateTime? AddSeconds(this DateTime? dateTime, double value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddSeconds(value);
		public static DateTime? AddTicks(this DateTime? dateTime, long value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddTicks(value);
		public static DateTime? AddYears(this DateTime? dateTime, int value) => dateTime == null ? default(DateTime?) : dateTime.Value.AddYears(value);

		/// <summary>
		/// Like the Add helpers, these return null for a null input instead of reading a default
		/// DateTime.
		/// </summary>
		public static DateTime? Date(this DateTime? dateTime) => dateTime == null ? default(DateTime?) : dateTime.Value.Date;
		public static TimeSpan? TimeOfDay(this DateTime? dateTime) => dateTime == null ? default(TimeSpan?) : dateTime.Value.TimeOfDay;
		public static DayOfWeek? DayOfWeek(this DateTime? dateTime) => dateTime == null ? default(DayOfWeek?) : dateTime.Value.DayOfWeek;

		/// <summary>
		/// Returns the first day of the month with time set to zero; the constructor used leaves
		/// Kind as Unspecified.
		/// </summary>
		public static DateTime MonthOnly(this DateTime value) => new DateTime(value.Year, value.Month, 1);
		public static DateTime? MonthOnly(this DateTime? value) => value == null ? (DateTime?)null : new DateTime(value.Value.Year, value.Value.Month, 1);

		public static DateTime? ToLocalTime(this DateTime? value) => value == null ? default(DateTime?) : value.Value.ToLocalTime();
		public static DateTime? ToUniversalTime(this DateTime? value) => value == null ? default(DateTime?) : value.Value.ToUniversalTime();
		/// <summary>
		/// Values outside the SqlDateTime range are clamped to its nearest bound;
		/// DateTime.MinValue, for example, lies below it and comes back as SqlDateTime.MinValue.
		/// </summary>
		public static DateTime ToSecureSqlDate(this DateTime value) {
			if (value < SqlDateTime.MinValue.Value) return SqlDateTime.MinValue.Value;
			if (value > SqlDateTime.MaxValue.Value) return SqlDateTime.MaxValue.Value;
			return value;
		}

		/// <summary>
		/// A null input is returned as is.
		/// </summary>
		public static DateTime? ToSecureSqlDate(this DateTime? value) => value == null ? value : value.Value.ToSecureSqlDate();

		#endregion
		#region DateTime Precision
		//https://stackoverflow.com/a/1004272/8631228
		public static DateTime Truncate(this DateTime date, TimeAsTicks resolution = TimeAsTicks.Second) =>
			new DateTime(date.Ticks - (date.Ticks % (long)resolution), date.Kind);
		/// <summary>
		/// Removes the remainder of Ticks modulo the resolution, rounding down to a multiple of it;
		/// with a resolution of 100, 12345 ticks become 12300. Kind is preserved.
		/// </summary>
		public static DateTime? Truncate(this DateTime? date, TimeAsTicks resolution = TimeAsTicks.Second) =>
			date == null ? default(DateTime?) : new DateTime(date.Value.Ticks - (date.Value.Ticks % (long)resolution), date.Value.Kind);
		#endregion
		#region UnixEpoch
		/// <summary>
		/// A tick is 100 ns, so 10,000,000 ticks make a second; dividing as decimal keeps the
		/// fractional seconds.
		/// </summary>
		public static decimal ToUnixTimestampSeconds(this DateTime date) => (decimal)date.ToUnixTimestampTicks() / (decimal)10000000;
		/// <summary>
		/// The value is converted to UTC first, so a value whose Kind is Unspecified is treated as
		/// local time before UnixEpochTicks is subtracted.
		/// </summary>
		public static long ToUnixTimestampTicks(this DateTime date) => date.ToUniversalTime().Ticks - UnixEpochTicks;
		/// <summary>
		/// 10,000 ticks make a millisecond; long division truncates toward zero, so values before
		/// the epoch round toward it.
		/// </summary>
		public static long ToUnixTimestampMilliseconds(this DateTime date) => date.ToUnixTimestampTicks() / (long)10000L;
		#endregion
		#region ICT Timestamp
		/// <summary>
		/// Packs the components as decimal digits in the layout yyyyMMddHHmmss. A time of 13:05:09
		/// contributes 130509 to the lowest six digits. Milliseconds are dropped, and null gives
		/// zero.
		/// </summary>
		public static decimal ToIctTimestamp(this DateTime? time) {
			if (!time.HasValue) return decimal.Zero;
			return
				(decimal)10000000000L * time.Value.Year +
				(decimal)100000000L * time.Value.Month +
				(decimal)1000000L * time.Value.Day +
				(decimal)10000L * time.Value.Hour +
				(decimal)100L * time.Value.Minute +
				(decimal)time.Value.Second;
		}
		public static decimal ToIctTimestamp(this DateTime time) => ToIctTimestamp((DateTime?)time);
		/// <summary>
		/// Reverses ToIctTimestamp by peeling two digits at a time from the right: seconds,
		/// minutes, hour, day and month, with what remains being the year. Low digits 130509 give 9
		/// s, 5 min and 13 h. Zero or negative input gives null, and any fraction is truncated
		/// first. Components that are out of range make the DateTime constructor throw.
		/// </summary>
		public static DateTime? ToIctDateTime(this decimal time) {
			if (time <= decimal.Zero)
				return null;
			long temp = Convert.ToInt64(Math.Truncate(time));
			int secs = (int)(temp % 100); temp /= 100;
			int mins = (int)(temp % 100); temp /= 100;
			int hour = (int)(temp % 100); temp /= 100;
			int days = (int)(temp % 100); temp /= 100;
			int mont = (int)(temp % 100); temp /= 100;
			return new DateTime((int)temp, mont, days, hour, mins, secs);
		}
		#endregion
	}
}
