/*
 * Reads theme rows directly for the style parameters and for the list of available themes, and
 * copies themes through the record repository for the theme type. GetParameters turns a single
 * theme row into a case-insensitive map of column name to text, leaving out the flag columns in
 * NonParameters and NULL values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Themes (PDRThemeType): their style parameters, copies and the list offered to users.</summary>
    public class ThemeService : IThemeService
    {
        private const string ThemeTypeName = "PDRThemeType";
        /// <summary>
        /// Columns that are names or flags rather than style parameters; they are matched without
        /// regard to case.
        /// </summary>
        private static readonly HashSet<string> NonParameters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ID", "Name", "IsActive", "IsActiveForNewLook", "IsAvailable", "IsFallback", "IsDefault"
        };

        private readonly IDbProvider _dbProvider;
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;

        public ThemeService(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider)
        {
            _dbProvider = dbProvider;
            _recordRepositoryProvider = recordRepositoryProvider;
        }

        /// <summary>The style parameters of a theme; without an id, of the active theme of the look (else the default theme).</summary>
        public IDictionary<string, string> GetParameters(Guid? themeId, bool newLook)
        {
            // Without an id, the ordering puts an active row first, then a default row, and takes
            // one row. For example, with no active theme but one default theme, the default theme
            // is returned.
            DataTable table = themeId.HasValue
                ? _dbProvider.ExecuteQuery("SELECT * FROM PDRThemeClassBase WHERE ID = @id", ("@id", themeId.Value))
                : _dbProvider.ExecuteQuery($"SELECT * FROM PDRThemeClassBase ORDER BY {(newLook ? "IsActiveForNewLook" : "IsActive")} DESC, IsDefault DESC LIMIT 1");
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // An id that matches nothing, or an empty table, gives an empty map.
            if (table.Rows.Count == 0) return result;

            foreach (DataColumn column in table.Columns)
            {
                object value = table.Rows[0][column];
                // NULL values are skipped, so a parameter without a value is absent rather than an
                // empty string.
                if (!NonParameters.Contains(column.ColumnName) && !(value is DBNull)) result[column.ColumnName] = Convert.ToString(value);
            }

            return result;
        }

        /// <summary>Saves a copy of a theme under a new name; the copy is neither active, fallback nor default.</summary>
        public void CopyTheme(Guid themeId, string name)
        {
            var repository = _recordRepositoryProvider.GetRepository<ThemeRecord>(ThemeTypeName);
            // Throws ArgumentException when the theme or its fragment is missing.
            ThemeFragment source = repository.Get(themeId)?.ThemeFragment ?? throw new ArgumentException($"Theme {themeId} not found.", nameof(themeId));
            ThemeRecord copy = repository.GetNewRecord();
            // Copies only writable public string properties declared on ThemeFragment, so
            // non-string flags keep the new record's defaults. IsAvailable is therefore copied
            // separately, and Name is overwritten after the loop.
            foreach (PropertyInfo property in typeof(ThemeFragment).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                         .Where(p => p.CanWrite && p.PropertyType == typeof(string)))
                property.SetValue(copy.ThemeFragment, property.GetValue(source));
            copy.ThemeFragment.Name = name;
            copy.ThemeFragment.IsAvailable = source.IsAvailable;
            repository.Add(copy);
        }

        public ThemeInfo[] GetAvailableThemes(bool newLook)
        {
            // Only available themes are listed, ordered by name; newLook only chooses which active
            // column fills Default.
            DataTable table = _dbProvider.ExecuteQuery("SELECT * FROM PDRThemeClassBase WHERE IsAvailable = 1 ORDER BY Name");
            return table.Rows.Cast<DataRow>().Select(r => new ThemeInfo
            {
                ObjectId = Stubs.Data.ValueConvert.To<Guid>(r["ID"]),
                FragmentId = Stubs.Data.ValueConvert.To<Guid>(r["ID"]),
                Title = r["Name"] as string,
                Default = Stubs.Data.ValueConvert.To<bool>(r[newLook ? "IsActiveForNewLook" : "IsActive"]),
                Fallback = Stubs.Data.ValueConvert.To<bool>(r["IsFallback"]),
                Available = true,
                IsContrast = table.Columns.Contains("IsContrast") && Stubs.Data.ValueConvert.To<bool>(r["IsContrast"])
            }).ToArray();
        }
    }
}
