/*
 * Keeps one shared list of named file-type filters and turns a chosen subset into a filter string
 * of description and pattern parts separated by '|'. Add merges entries into the list by key,
 * Clear empties it, and FilterString reads whatever the list holds when it is called, so any
 * changes must come before the string is built.
 */
namespace Valnonex.CUSTUtility.Core {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FileFilter {

        #region helpers
        public enum KnownKeys {
            Custom,
            Text,
            Xml,
            Html,
            Xaml,
            Xslt,
            Sql,
            Csv,
            Json,
            Excel,
        };

        public KnownKeys KnownKey;
        public string Key;
        public string Name;
        public string[] Extensions;

        /// <summary>
        /// Key is always the enum name here, so KnownKey and Key agree.
        /// </summary>
        public FileFilter(KnownKeys key, string name, params string[] extensions) {
            this.KnownKey = key;
            this.Key = key.ToString();
            this.Name = name;
            this.Extensions = extensions;
        }

        /// <summary>
        /// Enum.TryParse without an ignoreCase flag is case-sensitive, so "Xml" becomes
        /// KnownKeys.Xml while "xml" or any other text is kept as given under Custom.
        /// </summary>
        public FileFilter(string key, string name, params string[] extensions)
        {
            if (Enum.TryParse<KnownKeys>(key, out var whatKey))
            {
                this.KnownKey = whatKey;
                this.Key = whatKey.ToString();
            }
            else
            {
                this.KnownKey = KnownKeys.Custom;
                this.Key = key;
            }
            this.Name = name;
            this.Extensions = extensions;
        }

        public static void Clear () => _filters.Clear();
        public static void Add(string key, string name, params string[] extensions) => _filters.Add(key, name, extensions);
        public static string FilterString(params string[] keys) => FilterString(true, keys);
        /// <summary>
        /// With no keys every filter is used; otherwise the filters whose Key matches one of the
        /// keys, ignoring case, are kept in list order rather than key order. Example: the Html
        /// entry yields "Hypertext file (*.html, *.htm)|*.html;*.htm", and anyfiles appends "|Any
        /// file (*.*)|*.*".
        /// </summary>
        public static string FilterString(bool anyfiles, params string[] keys) {
            var whichFilters = (keys.Length < 1 ? _filters : _filters.Where(a => a.Key.In(StringComparison.OrdinalIgnoreCase, keys))).ToList();
            return whichFilters.Select(a => $"{a.Name} ({a.Extensions.Select(b => $"*.{b}").Join(", ")})|{a.Extensions.Select(b => $"*.{b}").Join(";")}").Join("|") + (anyfiles ? "|Any file (*.*)|*.*" : "");
        }

        #endregion

        /// <summary>
        /// Shared by every static caller; each preset key is a KnownKeys name, so each entry gets
        /// its enum value.
        /// </summary>
        public static FileFilterList _filters = new FileFilterList() {
            new FileFilter("Text", "Text file", "txt"),
            new FileFilter("Xml", "XML file", "xml"),
            new FileFilter("Html", "Hypertext file", "html", "htm"),
            new FileFilter("Xaml", "XAML file", "xaml"),
            new FileFilter("Xslt", "XML Stylesheet", "xslt"),
            new FileFilter("Sql", "SQL file", "sql", "post"),
            new FileFilter("Csv", "CSV file", "csv"),
            new FileFilter("Json", "JSON file", "json"),
            new FileFilter("Excel", "Excel file", "xls", "xlsx"),
        };
    }


    public class FileFilterList : List<FileFilter> {
        /// <summary>
        /// A key that already exists, compared ignoring case, is updated in place: Name is
        /// replaced, only extensions not yet present (ignoring case) are appended, and KnownKey and
        /// Key stay unchanged. Example: ("html", "Web page", "HTM", "shtml") on the Html entry
        /// gives html, htm, shtml.
        /// </summary>
        public  void Add(string key, string name, params string[] extensions) {
            var item = this.FirstOrDefault(a => string.Equals(a.Key, key, StringComparison.OrdinalIgnoreCase));
            if (item == null) {
                base.Add(new FileFilter(key, name, extensions));
            } else {
                item.Name = name;
                var exts = new List<string>(item.Extensions);
                foreach (var e in extensions) if (!exts.Contains(e, StringComparer.OrdinalIgnoreCase)) exts.Add(e);
                item.Extensions = exts.ToArray();
            }
        }
    }
}
