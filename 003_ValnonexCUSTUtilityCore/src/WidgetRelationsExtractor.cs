/*
 * Builds an in-memory map from each widget to the GUIDs of strings referenced in its template
 * JSON. It runs three SQL queries and scans each returned text with regular expressions.
 * LoadStringToWidgetRelations fills the map, GetPdrStringsUsedInWidget reads it and Clear empties
 * it. Loading again without Clear adds to what is already there, and the sets drop duplicates.
 * Each query opens its own connection through ExecuteReader, which hands every row to a callback.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace Valnonex.CUSTUtility.Core
{
	public class WidgetRelationsExtractor
	{
		/// <summary>
		/// Keyed by widget id; each set holds the distinct referenced GUIDs found for that widget
		/// across all three sources.
		/// </summary>
		private readonly Dictionary<Guid, HashSet<Guid>> _widgetToStr = new Dictionary<Guid, HashSet<Guid>>();

		private void AddRelationIntoCache(Guid key, Guid value)
		{
			// Empty GUIDs on either side are dropped, so no entry is ever keyed by or contains
			// Guid.Empty.
			if (key == Guid.Empty || value == Guid.Empty)
				return;

			HashSet<Guid> strings;
			if (!_widgetToStr.TryGetValue(key, out strings))
				_widgetToStr[key] = strings = new HashSet<Guid>();

			strings.Add(value);
		}

		public void LoadStringToWidgetRelations()
		{
			LoadStringToWidgetRelationsNonVisualControls();
			LoadStringToWidgetRelationsDataModel();
			LoadStringToWidgetRelationsContent();
		}

		private void LoadStringToWidgetRelationsContent()
		{
			using (var command = new SqlCommand())
			{
				// LIKE selects only rows holding at least one entry in the compact form without
				// spaces, and each underscore matches one character of a GUID. The regexes then
				// find every entry in those rows, including spaced or brace-wrapped ones.
				command.CommandText = @"SELECT w.[Expression-ObjectID] AS WidgetID, v.Content
FROM PDRContentWidgetClassBase w
INNER JOIN PDRContentWidgetTemplateView v ON v.Template = w.Template
WHERE v.Content LIKE '%{""__type"":2,""datatype"":""global"",""Id"":""________-____-____-____-____________""}%'	OR v.Content LIKE '%{""__type"":2,""datatype"":""local"",""Id"":""________-____-____-____-____________""}%'	OR v.Content LIKE '%{string:________-____-____-____-____________}%'";

				var regEntryControls = new Regex(@"\{(\s)*""__type""(\s)*:(\s)*2(\s)*,(\s)*""datatype""(\s)*:(\s)*""(local|global)""(\s)*,(\s)*""Id""(\s)*:(\s)*""[{]?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}[}]?""(\s)*\}", RegexOptions.Singleline);
				var regEntryControls2 = new Regex(@"\{(\s)*string(\s)*:(\s)*[{]?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}[}]?(\s)*\}", RegexOptions.Singleline);
				// Pulls the bare 36-character GUID out of a matched entry and leaves any
				// surrounding braces behind for Guid.TryParse.
				var regGuid = new Regex(@"[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}", RegexOptions.Singleline);

				// ExecuteReader runs the command on the production database's connection.
				ExecuteReader(command, reader =>
				{
					// GetGuid and GetString throw on NULL, and any exception stops the load while
					// the rows read so far stay in the cache.
					var id = reader.GetGuid(0);
					var content = reader.GetString(1);

					foreach (var entry in regEntryControls.Matches(content))
					{
						var guid = regGuid.Match(((Match)entry).Value);
						if (guid.Success && Guid.TryParse(guid.Value, out Guid relId))
						{
							AddRelationIntoCache(id, relId);
						}
					}

					foreach (var entry in regEntryControls2.Matches(content))
					{
						var guid = regGuid.Match(((Match)entry).Value);
						if (guid.Success && Guid.TryParse(guid.Value, out Guid relId))
						{
							AddRelationIntoCache(id, relId);
						}
					}
				});
			}
		}
			
		private void LoadStringToWidgetRelationsNonVisualControls()
		{
			using (var command = new SqlCommand())
			{
				command.CommandText = @"SELECT w.[Expression-ObjectID] AS WidgetID, t.NonVisualControls
FROM PDRContentWidgetClassBase w
	INNER JOIN PDRContentWidgetTemplateClassBase t ON w.Template = t.ID
WHERE t.NonVisualControls LIKE '%{""__type"":2,""datatype"":""global"",""Id"":""________-____-____-____-____________""}%'	OR t.NonVisualControls LIKE '%{""__type"":2,""datatype"":""local"",""Id"":""________-____-____-____-____________""}%'";

				var regEntryControls = new Regex(@"\{(\s)*""__type""(\s)*:(\s)*2(\s)*,(\s)*""datatype""(\s)*:(\s)*""(local|global)""(\s)*,(\s)*""Id""(\s)*:(\s)*""[{]?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}[}]?""(\s)*\}", RegexOptions.Singleline);
				var regGuid = new Regex(@"[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}", RegexOptions.Singleline);

				ExecuteReader(command, reader =>
				{
					var id = reader.GetGuid(0);
					var json = reader.GetString(1);

					foreach (var entry in regEntryControls.Matches(json))
					{
						var guid = regGuid.Match(((Match)entry).Value);
						if (guid.Success && Guid.TryParse(guid.Value, out Guid relId))
						{
							AddRelationIntoCache(id, relId);
						}
					}
				});
			}
		}

		private void LoadStringToWidgetRelationsDataModel()
		{
			using (var command = new SqlCommand())
			{
				// ESCAPE makes \[ a literal bracket and [GL] matches G or L, so only $GS$ and $LS$
				// paths are selected, even though the regex below also accepts $DM$.
				command.CommandText = @"SELECT w.[Expression-ObjectID] AS WidgetID, t.DataModelExtention
FROM PDRContentWidgetClassBase w
	INNER JOIN PDRContentWidgetTemplateClassBase t ON w.Template = t.ID
WHERE t.DataModelExtention LIKE '%""path"":""$[GL]S$\[________-____-____-____-____________\]""%' ESCAPE '\'";

				var regEntryDataModel = new Regex(@"""path""(\s)*:(\s)*""\$(LS|GS|DM)\$\[({)?[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}(})?\]""", RegexOptions.Singleline);
				var regGuid = new Regex(@"[0-9A-Fa-f]{8}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{4}-[0-9A-Fa-f]{12}", RegexOptions.Singleline);

				ExecuteReader(command, reader =>
				{
					var id = reader.GetGuid(0);
					var json = reader.GetString(1);

					foreach (var entry in regEntryDataModel.Matches(json))
					{
						var guid = regGuid.Match(((Match)entry).Value);
						if (guid.Success && Guid.TryParse(guid.Value, out Guid relId))
						{
							AddRelationIntoCache(id, relId);
						}
					}
				});
			}
		}

		private void ExecuteReader(IDbCommand dbCommand, Action<IDataReader> processReader)
		{
			// Opens a new connection for each query with the configured connection string and
			// disposes it once every row has gone to the callback.
			using (var connection = new SqlConnection(DataLayerUtils.Configuration.DatabaseConnectionString))
			{
				connection.Open();
				dbCommand.Connection = connection;
				using (var sqlDataReader = dbCommand.ExecuteReader())
				{
					while (sqlDataReader.Read())
					{
						processReader.Invoke(sqlDataReader);
					}
				}
			}
		}

		public void Clear()
		{
			_widgetToStr.Clear();
		}

		public HashSet<Guid> GetPdrStringsUsedInWidget(Guid widgetId)
		{
			// Returns the cached set itself when present, so changes made by the caller alter the
			// cache; an unknown widget gets a new empty set.
			return _widgetToStr.ContainsKey(widgetId) ? _widgetToStr[widgetId] : new HashSet<Guid>();
		}
	}
}
