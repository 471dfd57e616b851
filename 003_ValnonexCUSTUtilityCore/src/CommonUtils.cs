using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Xml;
using JetBrains.Annotations;

namespace Valnonex.CUSTUtility.Core {

	#region CommonUtils, C# Implementation

	/// <summary>Provides common helper methods in static context.</summary>
	[PublicAPI]
	public static class CommonUtils {

		#region Type DeletionReference

		/// <summary>Defines reference from undeletable object to particular fragment.</summary>
		public class DeletionReference {
			/// <summary>Gets or sets Name of class, which fragment references.</summary>
			public string ClassName;

			/// <summary>Gets or sets Path to fragment from object defined by ClassName.</summary>
			public string Path;

			/// <summary>Gets or sets Name of class, which contains fragment.</summary>
			public string FragmentClassName;

			/// <summary>Gets or sets Attribute name of fragment object.</summary>
			public string FragmentAttribute;

			/// <summary>Gets or sets Default reference value which will be inserted in Fragment Object.</summary>
			public string DefaultValue;
		}
		#endregion

		#region Class UndeletableObject

		/// <summary>
		/// Names a system object by type and ID; Reference is set only when both the reference
		/// class name and path are non-empty, otherwise it stays null.
		/// </summary>
		public class UndeletableObject {
			public string TypeName;

			public Guid ObjectID;

			public DeletionReference Reference;

			public UndeletableObject(string typeName, Guid objectId, string referenceClassName, string referencePath, string fragmentClassName, string fragmentAttribute, [CanBeNull] string defaultValue) {
				TypeName = typeName;
				ObjectID = objectId;
				if (!string.IsNullOrEmpty(referenceClassName) && !string.IsNullOrEmpty(referencePath)) {
					Reference = new DeletionReference {
						ClassName = referenceClassName,
						Path = referencePath,
						FragmentClassName = fragmentClassName,
						FragmentAttribute = fragmentAttribute,
						DefaultValue = defaultValue
					};
				}
			}
		}
		#endregion

		/// <summary>
		/// Type ID passed to ObjectRequest.GetSPSObject when PublishForm loads the dialog page
		/// object.
		/// </summary>
		private static readonly Guid _objectDialogTypeId = new Guid("835dbf3e-4d03-49c1-87cb-bbdaa0dcfebe");

		#region Public static member functions.

		#region Getting the current Windows OS Account

		/// <summary>
		/// Builds a new principal from the current Windows identity on every read, so the result
		/// follows impersonation at the time of the call.
		/// </summary>
		public static WindowsPrincipal CurrentPrincipal =>
			new WindowsPrincipal(WindowsIdentity.GetCurrent());

		public static bool CurrentPrincipalIsAdministrator =>
			CurrentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);

		[Obsolete("Please use property CurrentPrincipalIsAdministrator instead.", true)]
		public static bool WindowsIdentityIsAdministrator =>
			CurrentPrincipal.IsInRole(WindowsBuiltInRole.Administrator);

		#endregion

		#region Accessing XmlWriter

		/// <summary>Elevates the <see cref="T:System.Xml.XmlWriter"/> that is associated with the <see cref="T:System.Text.StringBuilder"/>. The written character encoding and indentation behaviour can be set as optional parameters.</summary>
		/// <param name="stringBuilder">The <see cref="T:System.Text.StringBuilder"/> to wrap.</param>
		/// <param name="omitXmlDeclaration">Determines, if the portion <c>&lt;?xml version="1.0" encoding="..."?&gt;</c> is contained in the output.</param>
		/// <param name="indentChars">Use a (non white-space and non tab) character or string to indent the XML output or null or string.empty to force no indentation.</param>
		/// <returns>The XmlWriter</returns>
		public static XmlWriter XmlWriterWithEncoding([NotNull] this StringBuilder stringBuilder, bool omitXmlDeclaration = false, string indentChars = "  ")
			=> XmlWriterWithEncoding(stringBuilder, new XmlWriterSettings {
				OmitXmlDeclaration = omitXmlDeclaration,
				Indent = !string.IsNullOrEmpty(indentChars),
				IndentChars = indentChars ?? "",
				CheckCharacters = false // #181230 suppress character checking with tags containing chars like '.' or ' '
			});

		/// <summary>Elevates the <see cref="T:System.Xml.XmlWriter"/> that is associated with the <see cref="T:System.Text.StringBuilder"/>. The written character encoding and indentation behaviour can be set as optional parameters.</summary>
		/// <param name="stringBuilder">The <see cref="T:System.Text.StringBuilder"/> to wrap.</param>
		/// <param name="encoding">The character encoding to use for the XmlWriter.</param>
		/// <param name="omitXmlDeclaration">Determines, if the portion <c>&lt;?xml version="1.0" encoding="..."?&gt;</c> is contained in the output.</param>
		/// <param name="indentChars">Use a (non white-space and non tab) character or string to indent the XML output or null or string.empty to force no indentation.</param>
		/// <returns>The XmlWriter</returns>
		public static XmlWriter XmlWriterWithEncoding([NotNull] this StringBuilder stringBuilder, [CanBeNull] Encoding encoding, bool omitXmlDeclaration = false, string indentChars = "  ")
			=> XmlWriterWithEncoding(stringBuilder, new XmlWriterSettings {
				Encoding = encoding,
				OmitXmlDeclaration = omitXmlDeclaration,
				Indent = !string.IsNullOrEmpty(indentChars),
				IndentChars	= indentChars ?? "",
				CheckCharacters = false // #181230 suppress character checking with tags containing chars like '.' or ' '
			});

		/// <summary>
		/// Uses DefaultXmlWriterSettingsForHtml, so no XML declaration is written ahead of the
		/// HTML.
		/// </summary>
		public static XmlWriter XmlWriterForHtml([NotNull] this StringBuilder stringBuilder)
			=> XmlWriterWithEncoding(stringBuilder, DefaultXmlWriterSettingsForHtml);

		/// <summary>Elevates the <see cref="T:System.Xml.XmlWriter"/> that is associated with the <see cref="T:System.Text.StringBuilder"/>. The written character encoding and indentation behaviour can be configured by the <see cref="T:System.Xml.XmlWriterSettings"/>.</summary>
		/// <param name="stringBuilder">The <see cref="T:System.Text.StringBuilder"/> to wrap.</param>
		/// <param name="settings">The settings for the XmlWriter. If settings is null, the default <see cref="DefaultXmlWriterSettings"/> are used.</param>
		/// <returns>The XmlWriter</returns>
		public static XmlWriter XmlWriterWithEncoding([NotNull] this StringBuilder stringBuilder, [CanBeNull] XmlWriterSettings settings) {
			// A null settings argument falls back to the shared DefaultXmlWriterSettings instance.
			if (settings == null)
				settings = DefaultXmlWriterSettings;
			var xmlWriter = XmlWriter.Create(stringBuilder, settings);
			// Reads the non-public InnerWriter property of the writer returned by
			// XmlWriter.Create; this throws if that type has no such property.
			var xmlWriterInnerWriterProperty = xmlWriter.GetType().GetProperty("InnerWriter", BindingFlags.Instance | BindingFlags.NonPublic);
			var innerWriter = (XmlWriter) xmlWriterInnerWriterProperty.GetValue(xmlWriter, null);
			// When the inner writer has a non-public "encoding" field, it is overwritten with
			// settings.Encoding so the declaration names that encoding instead of the
			// StringBuilder's UTF-16; if the field is absent this step is skipped.
			var encodingField = innerWriter.GetType().GetField("encoding", BindingFlags.NonPublic | BindingFlags.Instance);
			encodingField?.SetValue(innerWriter, settings.Encoding);
			return xmlWriter;
		}

		/// <summary>Provides the default XML writer settings, which is used in <see cref="XmlWriterWithEncoding(System.Text.StringBuilder)"/>.</summary>
		/// <remarks>
		/// <para>Following table shows the values of this default settings.</para>
		/// <list type="table">
		///		<item>
		///			<term>Property</term>
		///			<description>Value</description>
		///		</item>
		///		<item>
		///			<term>CheckCharacters</term>
		///			<description>false</description>
		///		</item>
		///		<item>
		///			<term>Encoding</term>
		///			<description>UTF8Encoding.Default</description>
		///		</item>
		///		<item>
		///			<term>Indent</term>
		///			<description>true</description>
		///		</item>
		///		<item>
		///			<term>IndentChars</term>
		///			<description>"  " (2 blanks)</description>
		///		</item>
		///		<item>
		///			<term>OmitXmlDeclaration</term>
		///			<description>false</description>
		///		</item>
		///	</list>
		/// </remarks>
		public static XmlWriterSettings DefaultXmlWriterSettings => _defaultXmlWriterSettings ??
			(_defaultXmlWriterSettings = new XmlWriterSettings {
				OmitXmlDeclaration = false,
				Indent = true,
				IndentChars = "  ",
				CheckCharacters = false // #181230 suppress character checking with tags containing chars like '.' or ' '
			});

		/// <summary>Provides the default XML writer settings, which is used in <see cref="XmlWriterForHtml"/>.</summary>
		/// <remarks>
		/// <para>Following table shows the values of this XmlWriter.</para>
		/// <list type="table">
		///		<item>
		///			<term>Property</term>
		///			<description>Value</description>
		///		</item>
		///		<item>
		///			<term>CheckCharacters</term>
		///			<description>false</description>
		///		</item>
		///		<item>
		///			<term>Encoding</term>
		///			<description>UTF8Encoding.Default</description>
		///		</item>
		///		<item>
		///			<term>Indent</term>
		///			<description>true</description>
		///		</item>
		///		<item>
		///			<term>IndentChars</term>
		///			<description>"  " (2 blanks)</description>
		///		</item>
		///		<item>
		///			<term>OmitXmlDeclaration</term>
		///			<description>true</description>
		///		</item>
		///	</list>
		/// </remarks>
		public static XmlWriterSettings DefaultXmlWriterSettingsForHtml => _defaultXmlWriterSettingsForHtml ??
			(_defaultXmlWriterSettingsForHtml = new XmlWriterSettings {
				OmitXmlDeclaration = true,
				Indent = true,
				IndentChars = "  ",
				CheckCharacters = false // #181230 suppress character checking with tags containing chars like '.' or ' '
			});

		/// <summary>
		/// Filled lazily by the properties above and then shared by every caller, so changing a
		/// returned settings object changes it for every later writer.
		/// </summary>
		private static XmlWriterSettings _defaultXmlWriterSettings;
		private static XmlWriterSettings _defaultXmlWriterSettingsForHtml;

		#endregion Accessing XmlWriter

		#region HTML document building

		/// <summary>Extension methods for <see cref="T:System.Xml.XmlWriter"/> to support automated html-document building.</summary>
		public static void WriteHtmlDocAndHead([NotNull] this XmlWriter writer, [NotNull] string title, params string[] cssStyle)
			=> writer.WriteHtmlDocHeadScript(title, null, null, cssStyle);

		public static void WriteHtmlDocAndHead([NotNull] this XmlWriter writer, [NotNull] string title, [NotNull] Bitmap favicon, params string[] cssStyle)
			=> writer.WriteHtmlDocHeadScript(title, null, favicon, cssStyle);

		public static void WriteHtmlDocHeadScript([NotNull] this XmlWriter writer, [NotNull] string title, [CanBeNull] string javaScript, params string[] cssStyle)
			=> writer.WriteHtmlDocHeadScript(title, javaScript, null, cssStyle);

		/// <summary>
		/// Leaves the html element open after the head is closed; the caller writes the body and
		/// closes html.
		/// </summary>
		public static void WriteHtmlDocHeadScript([NotNull] this XmlWriter writer, [NotNull] string title, [CanBeNull] string javaScript, [CanBeNull] Bitmap favicon, params string[] cssStyle) {
			writer.WriteDocType("html", null, null, null);
			writer.WriteStartElement("html");
			writer.WriteStartElement("head");
			writer.WriteElementString("title", title);
			writer.WriteElement("meta", null,
				"http-equiv", "content-type",
				"content", "text/html; charset=utf-8");
			writer.WriteElement("meta", null,
				"http-equiv", "X-UA-Compatible",
				"content", "IE=9");
			// The icon is embedded through GetImgSrc as a PNG at 96, not linked as a file.
			if (favicon != null)
				writer.WriteElement("link", null,
					"rel", "shortcut icon",
					"type", "image/png",
					"href", favicon.GetImgSrc(WebImageFormat.Png, 96));
			// A style block is written only when at least one entry is not blank; Strings.Join is
			// called with true.
			if (cssStyle.Length > 0 && cssStyle.Any(a => !string.IsNullOrWhiteSpace(a)))
				writer.WriteElement("style", Environment.NewLine + Strings.Join(Environment.NewLine, true, cssStyle) + Environment.NewLine,
						"type", "text/css");
			// Blank or null script text writes no script element at all.
			if (!string.IsNullOrWhiteSpace(javaScript))
			{
				writer.WriteStartElementWithAttributes("script",
					"type", "text/javascript");
				writer.WriteRaw(Environment.NewLine + javaScript + Environment.NewLine);
				writer.WriteEndElement();
			}
			writer.WriteEndElement(); // head
		}

		/// <summary>Extension methods for <see cref="T:System.Xml.XmlWriter"/> to support automated html-document building.</summary>
		/// <param name="writer">The XmlWriter object.</param>
		/// <param name="title">The title of the document.</param>
		/// <param name="cssLink">The link-URL to the css-file, which contains all necessary css-styles.</param>
		/// <param name="cssStyle">Additional CSS-styles.</param>
		public static void WriteHtmlDocAndHeadWithCss([NotNull] this XmlWriter writer, [NotNull] string title, [CanBeNull] string cssLink, params string[] cssStyle) {
			// Like WriteHtmlDocHeadScript, this leaves html open for the caller.
			writer.WriteDocType("html", null, null, null);
			writer.WriteStartElement("html");
			writer.WriteStartElement("head");
			writer.WriteElementString("title", title);
			writer.WriteElement("meta", null,
				"http-equiv", "content-type",
				"content", "text/html; charset=utf-8");
			writer.WriteElement("meta", null,
				"http-equiv", "X-UA-Compatible",
				"content", "IE=9");
			// The stylesheet link is written only for a non-blank URL.
			if (!string.IsNullOrWhiteSpace(cssLink))
				writer.WriteElement("link", null,
						"rel", "stylesheet",
						"type", "text/css",
						"href", cssLink);
			if (cssStyle.Length > 0 && cssStyle.Any(a => !string.IsNullOrWhiteSpace(a)))
				writer.WriteElement("style", Environment.NewLine + Strings.Join(Environment.NewLine, true, cssStyle) + Environment.NewLine,
						"type", "text/css");
			writer.WriteEndElement(); // head
		}

		/// <summary>
		/// The default styles come first, so caller styles added after them win in the cascade;
		/// blank entries are filtered out.
		/// </summary>
		public static void WriteHtmlDocAndHeadAndDefaultStyle([NotNull] this XmlWriter writer, [NotNull] string title, params string[] cssStyle) {
			writer.WriteDocType("html", null, null, null);
			writer.WriteStartElement("html");
			writer.WriteStartElement("head");
			writer.WriteElementString("title", title);
			writer.WriteElement("meta", null,
				"http-equiv", "content-type",
				"content", "text/html; charset=utf-8");
			writer.WriteElement("meta", null,
				"http-equiv", "X-UA-Compatible",
				"content", "IE=9");
			var listOfStyles = new List<string> {
				"html { font-size: 65%; /* 10px */ } ",
				"body { font: 120% 'Trebuchet MS', Arial; font-size: 1.2rem; } ",
				"table { font: 120% 'Trebuchet MS', Arial; font-size: 1.2rem; border-collapse:collapse; } ",
				"th,td { border: 1px solid #CCCCCC; } ",
				"th { border: 1px solid #CCCCCC; padding: 4px 1px 4px 5px; } ",
				"td { border: 1px solid #CCCCCC; padding: 1px 1px 1px 5px; } "
			};
			listOfStyles.AddRange(cssStyle);
			writer.WriteElement("style", Environment.NewLine + Strings.Join(Environment.NewLine, true, listOfStyles.Where(a => !string.IsNullOrWhiteSpace(a))) + Environment.NewLine,
					"type", "text/css");
			writer.WriteEndElement(); // head
		}

		public static void WriteHtmlLinebreak([NotNull] this XmlWriter writer)
			=> writer.WriteElementString("br", null);

		/// <summary>
		/// A count of zero or less writes nothing.
		/// </summary>
		public static void WriteHtmlLinebreaks([NotNull] this XmlWriter writer, int count) {
			if (count < 1)
				return;
			for (var i = 0; i < count; i++)
				writer.WriteElementString("br", null);
		}
		#endregion HTML document building
		#region Min/Max

		/// <summary>
		/// Min and Max throw InvalidOperationException when called with no values.
		/// </summary>
		public static int MinValue(params int[] values)
			=> values.Min();

		public static double MinValue(params double[] values)
			=> values.Min();

		public static long MinValue(params long[] values)
			=> values.Min();

		public static float MinValue(params float[] values)
			=> values.Min();

		public static DateTime MinValue(params DateTime[] values)
			=> values.Min();

		public static int MaxValue(params int[] values)
			=> values.Max();

		public static double MaxValue(params double[] values)
			=> values.Max();

		public static long MaxValue(params long[] values)
			=> values.Max();

		public static float MaxValue(params float[] values)
			=> values.Max();

		public static DateTime MaxValue(params DateTime[] values)
			=> values.Max();
		#endregion

		/// <summary>
		/// Null, blank, UNC or root-relative paths (a leading "\", or "/" where it is not the directory
		/// separator, "//" where it is) count as not local; otherwise the result is true
		/// only when the path root is a fixed drive.
		/// </summary>
		public static bool IsPathLocal([CanBeNull] this string path) {
			if (string.IsNullOrWhiteSpace(path) || path.StartsWithAny(StringComparison.OrdinalIgnoreCase, @"\", Path.DirectorySeparatorChar == '/' ? "//" : "/"))
				return false;
			var pathRoot = Path.GetPathRoot(path);
			if (string.IsNullOrEmpty(pathRoot))
				return false;
			var driveInfo = new DriveInfo(pathRoot);
			return driveInfo.DriveType == DriveType.Fixed;
		}

		/// <summary>
		/// Generates the runtime version of form and copies client script files to client.
		/// </summary>
		/// <param name="page">The page, which shall be (re-)generated.</param>
		/// <param name="localInstallationPath">Local installation path of SPS server (the directory in which the Web and Bin directory reside).</param>
		/// <param name="publisherUserId">ID of User.</param>
		/// <returns>True if publication was successful.</returns>
		public static GenericResult PublishForm(DialogPageInfo page, [CanBeNull] string localInstallationPath, [CanBeNull] string relativeSourcePath, [NotNull] string relativeTargetPath, bool userPath = false, Guid? publisherUserId = null) {
			// Keeps the target path as the name for the error message until the real form name has
			// been read.
			var formName = relativeTargetPath;
			// Publishing writes under the Web folder of a local installation, so network or
			// relative roots are refused.
			if (string.IsNullOrWhiteSpace(localInstallationPath) || !localInstallationPath.IsPathLocal())
				return new GenericResult(false, "The local installation path is not set ot not rooted as local.");
			try
			{
				// for compatibility reasons
				if (string.IsNullOrWhiteSpace(relativeSourcePath))
					relativeSourcePath = page.ContentUserControl.Replace('/', '\\');
				// Drops a leading "\SPS" (4 characters) so that Path.Combine below does not double
				// the virtual root.
				if (relativeSourcePath.StartsWith(@"\SPS", StringComparison.OrdinalIgnoreCase))
					relativeSourcePath = relativeSourcePath.Substring(4).TrimStart('\\');

				// Because Path.Combine discards earlier parts when a later part is rooted, a
				// source path that still starts with '\' replaces the installation path.
				var sourcePath = Path.Combine(localInstallationPath, "Web", relativeSourcePath);
				var targetPath = Path.Combine(localInstallationPath, "Web", relativeTargetPath);
				var stylesheetPath = Path.Combine(localInstallationPath, "Web",
					@"DlgControls\SPSObjectDialogTabType\TransfromTemplates\HTMLView.xslt");
				// The stored URL is prefixed with "/SPS", or with "/SPS/User" when userPath is
				// set; backslashes in the target are turned into slashes.
				string targetPathRelativeUrlBase = "/SPS" + (userPath ? "/User" : "");
				var targetPathRelativeUrl = Strings.CombineUrl(targetPathRelativeUrlBase, relativeTargetPath.Replace('\\', '/'));

				// Read PublishingXML in the database.
				var spsObject = talnerex.SPS.DataLayer.ObjectRequest.GetSPSObject(_objectDialogTypeId, page.ObjectID);
				var dialogPageDataRow = spsObject["SPSContentClassObjectDialogTab"];

				// form name
				formName = dialogPageDataRow.GetString("Name", null, null);

				// Publishing XML...
				var settingsXml = talnerex.SPS.Utility.GZipHelper.Unzip(dialogPageDataRow.GetBlob("FormXml"));

				// Now generate the dialog page
				talnerex.SPS.Utility.PublishFormGenerator.GenerateForm(settingsXml,
					spsObject.ObjectDataSet.Tables["SPSCustomStringsClass"],
					stylesheetPath, sourcePath, targetPath, page.TypeName,
					(talnerex.SPS.Utility.ObjectsType)dialogPageDataRow.GetInteger("ObjectsType", 0, null) );
				// The row is flagged as published only after GenerateForm returns; any exception
				// leaves the row unchanged and no Update is made.
				dialogPageDataRow["IsPublished"] = 1;
				dialogPageDataRow["PublishingDate"] = DateTime.UtcNow;
				// Without a publisher ID the column is set to DBNull.
				dialogPageDataRow["PublishingUser"] = publisherUserId ?? (object) DBNull.Value;
				dialogPageDataRow["ContentUserControl"] = targetPathRelativeUrl;
				spsObject.Update();
			}
			catch (Exception ex)
			{
				return new GenericResult(ex, $"The Dialog-page '{formName}' could not be published.");
			}
			return new GenericResult(true, null);
		}

		/// <summary>
		/// Returns the number of days between <paramref name="startDate"/> and <paramref name="endDate"/> with respect to the style of  day-count conversion 
		/// and 360 day year conventions.
		/// </summary>
		/// <param name="startDate">Starting date</param>
		/// <param name="endDate">Ending date</param>
		/// <param name="style">Day-count conversion style</param>
		/// <returns>Number of days between <paramref name="startDate"/> and <paramref name="endDate"/></returns>
		/// <remarks>
		/// If we ignore the 360 day year convention and the day-count conversion, the days between two days could be computed by the functions:
		/// <code language="VB.NET"><![CDATA[Function DaysOld(ByVal startDate As DateTime, ByVal EndDate As DateTime) As Integer
		///     Return DateDiff(DateInterval.Day, startDate, EndDate)
		///     End Function]]></code>
		/// What we call day-count conversion is handling the end of month dates. If the ending day occurs in February
		/// it has a special handling, because the number of days during that month are 28 or 29 depending on the year. 
		/// But it is also possible to handle the beginning day in a special manner. Due to the 
		/// 360 day year convention only the last day of each 30 day period of each month are counted as effective days. 
		/// Therefore we also can specifiy whether the next beginning day is handled just like the one before (the starting day) and not counted.
		/// </remarks>
		public static int Days360(DateTime startDate, DateTime endDate, Days360Style style = Days360Style.European) {
			// Counts 30 days per month difference, then adds the day difference. In the European
			// style, day 31 counts as 30: 31 Jan to 31 Mar gives 2*30 + 30 - 30 = 60. In the USA
			// (NASD) style a start on day 31 or the last day of February counts as 30, and an end on
			// day 31 counts as 30 when the start does (30 Jan to 31 Mar gives 60), as does an end on
			// the last day of February when the start is one too.
			int usStartDay = startDate.Day == 31 || IsLastDayOfFebruary(startDate) ? 30 : startDate.Day;
			int usEndDay = (endDate.Day == 31 && usStartDay == 30) || (IsLastDayOfFebruary(startDate) && IsLastDayOfFebruary(endDate)) ? 30 : endDate.Day;
			return style == Days360Style.USA
				? (endDate.Year * 12 + endDate.Month - (startDate.Year * 12 + startDate.Month)) * 30 + usEndDay - usStartDay
				: (endDate.Year * 12 + endDate.Month - (startDate.Year * 12 + startDate.Month)) * 30 + Math.Min(endDate.Day, 30) - Math.Min(startDate.Day, 30);
		}

		/// <summary>
		/// Returns the number of days between <paramref name="startDate"/> and <paramref name="endDate"/> with respect to the style of  day-count conversion 
		/// and 360 day year conventions.
		/// </summary>
		/// <param name="startDate">Starting date</param>
		/// <param name="endDate">Ending date</param>
		/// <param name="style">Day-count conversion style</param>
		/// <returns>Number of days between <paramref name="startDate"/> and <paramref name="endDate"/></returns>
		/// <remarks>
		/// If we ignore the 360 day year convention and the day-count conversion, the days between two days could be computed by the functions:
		/// <code language="VB.NET"><![CDATA[Function DaysOld(ByVal startDate As DateTime, ByVal EndDate As DateTime) As Integer
		///     Return DateDiff(DateInterval.Day, startDate, EndDate)
		///     End Function]]></code>
		/// What we call day-count conversion is handling the end of month dates. If the ending day occurs in February
		/// it has a special handling, because the number of days during that month are 28 or 29 depending on the year. 
		/// But it is also possible to handle the beginning day in a special manner. Due to the 
		/// 360 day year convention only the last day of each 30 day period of each month are counted as effective days. 
		/// Therefore we also can specifiy whether the next beginning day is handled just like the one before (the starting day) and not counted.
		/// </remarks>
		public static int Days360_(DateTime startDate, DateTime endDate, Days360Style style) {
			//if style is USA
			//(A) When the ending day is 2/28 or 2/29 then make the ending day 30.
			//(B) Else, when the ending day is the 31st and the starting day is the 30th or 31st, then make the ending day 30.
			//(C) Else, when the ending day is the 31st and the starting day is not the 30th or 31st, then make the ending day 31.

			//if style is Europe
			//When the ending day is the 31st, then make the ending day 30.
			//(No exceptions for February)

			int startDay = startDate.Day;
			// Days 59 and 60 of the year are the last day of February in common and leap years
			// respectively.
			int startDayOfYear = startDate.DayOfYear;
			int startMonth = startDate.Month;
			int startYear = startDate.Year;
			int endDay = endDate.Day;
			int endYear = endDate.Year; 

			// (years*12 + months)*30 counts 30 days per month difference.
			int totalDays = ((endYear - startYear) * 12 + (endDate.Month - startMonth)) * 30; //for full years

			if (style == Days360Style.European)
				return totalDays + Math.Min(endDay, 30) - Math.Min(startDay, 30);

			// Here dayRangeEnd, taken from the end date, is compared against endDayCount, taken
			// from the start date.
			int dayRangeEnd = endDay;
			if (endDay == 31 && startMonth == 2 && new[] {59, 60}.Contains(startDayOfYear))
				dayRangeEnd = 30; //condition (A)
			else if (endDay == 31 && startDay < 30)
				dayRangeEnd = 31; //condition (C)
			else if (endDay == 31)
				dayRangeEnd = 30; //condition (B)
			else if (IsLastDayOfFebruary(startDate) && IsLastDayOfFebruary(endDate))
				dayRangeEnd = 30;

			int endMonth = endDate.Month;
			// Starts on the last day of February, or on day 30 or later, are counted as 30.
			int endDayCount = (startDay <= 29 && (startMonth != 2 || !IsLastDayOfFebruary(startDate))) ? startDay : 30;
			return totalDays + dayRangeEnd - endDayCount;
		}

		private static bool IsLastDayOfFebruary(DateTime date)
		{
			return date.Month == 2 && date.Day == DateTime.DaysInMonth(date.Year, date.Month);
		}

		#region DialogKindExtensions to TransferItemKind

		/// <summary>
		/// The schema type ID is looked up by name on each call; any kind other than Legacy or
		/// Preview maps to UuxWidgetDialog.
		/// </summary>
		public static Pair<TransferItemKind, Guid> ToTransferKind(this DialogPageInfoKind pageKind) {
			switch (pageKind) {
			case DialogPageInfoKind.Legacy:
				return new Pair<TransferItemKind, Guid> (TransferItemKind.Type_Dialog,
					talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.TypeGetIDFromName ("SPSContentTypeObjectDialogTab"));
			case DialogPageInfoKind.Preview:
				return new Pair<TransferItemKind, Guid> (TransferItemKind.UuxWidgetPreview,
					talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.TypeGetIDFromName ("PDRContentWidgetTypeObjectDetails"));
			default:
				return new Pair<TransferItemKind, Guid> (TransferItemKind.UuxWidgetDialog,
					talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.TypeGetIDFromName ("PDRContentWidgetTypeDialog"));
			}
		}

		#endregion

		/// <summary>
		/// A new array is built on every read, so callers may modify the result freely. The default
		/// values are quoted GUID literals, and the last entry has no reference.
		/// </summary>
		public static UndeletableObject[] Undeletables => new[] {
			new UndeletableObject ("SPSOrgUnitType", new Guid ("4fd96517-e992-49aa-bd2f-eeb9a44aefa9"),
				"SPSCommonClassBase", "OU.[Expression-ObjectID]", "SPSCommonClassBase", "OU", "'4df735f2-b4bc-4ce8-92ee-60f40fcf5653'"),
			new UndeletableObject ("SPSLocationType", new Guid ("a7636a51-7f7f-4a1a-99fb-4079ce5cad91"),
				"SPSCommonClassBase", "Location.[Expression-ObjectID]", "SPSCommonClassBase", "Location", "'cf060d4d-5c47-462f-b5d1-7df6c865fd91'"),
			new UndeletableObject ("SPSCostCenterType", new Guid ("89750a56-0eca-402f-a342-67010f3467b1"),
				"SPSCommonClassBase", "CostCenter.[Expression-ObjectID]", "SPSCommonClassBase", "CostCenter", "'816361e3-13e6-4b44-96a9-fb44c63a8e36'"),
			new UndeletableObject ("SPSGlobalConfigurationType", new Guid ("cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1"),
				"", "", "", "", null),
		};

		/// <summary>
		/// The extra GUID matches the global configuration entry already in the list; Union removes
		/// the duplicate.
		/// </summary>
		public static Guid[] UndeletableObjectIDs =>
			Undeletables.Select (u => u.ObjectID)
				.Union (new List<Guid> { new Guid ("cc0ea0cd-a84a-487c-ae1d-a68ef33e7de1") }).ToArray();

		/// <summary>
		/// Walks up the base types, because GetField with NonPublic does not return private fields
		/// declared in a base class. Only instance non-public fields are found, so public fields
		/// are reported as not found.
		/// </summary>
		public static void SetField (object target, string fieldName, object value) {
			if (target == null)
				throw new ArgumentNullException (nameof(target), "The assignment target cannot be null.");
			if (string.IsNullOrEmpty (fieldName))
				throw new ArgumentException ("The field name cannot be null or empty.", nameof(fieldName));

			var type = target.GetType ();
			FieldInfo field = null;

			while (type != null) {
				field = type.GetField (fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
				if (field != null) {
					break;
				}
				type = type.BaseType;
			}

			if (field == null)
				throw new Exception ($"Field '{fieldName}' not found in type hierarchy.");

			field.SetValue (target, value);
		} /* SetField */

		#endregion Public static member functions.
	} /* end class CommonUtils */
	#endregion
} /* end namespace */
