/*
 * Holds a semicolon-separated connection string, parses it lazily into a case-insensitive sorted
 * key/value list, and exposes server, database and security settings read from and written back
 * into that list. Every property accessor parses first if the list is null, so any member can be
 * called first. Setting ConnectString clears the list, and the next access parses the new text
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.CUSTUtility.Core {
	/// <summary>
	/// Summary description for ConnectionProps.
	/// </summary>
	[Obsolete ("Please use class ConnectionString instead.", true)]
	public class ConnectionProps {
		private string _connectString;
		private string _dbServer;
		private string _dbName;
		private string _dbTrustedConnection;
		private string _dbIntegratedSecurity;
		/// <summary>
		/// Null means "not parsed yet"; each accessor checks it before use, and the ConnectString
		/// setter resets it to null.
		/// </summary>
		private SortedList<string, string> _connectStringElements = null;

		public ConnectionProps (string connectString) => _connectString = connectString;

		public string ConnectString {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				// Rebuilds the text from the list in sorted key order, with a ';' after each pair,
				// so "Server=a;Database=b" comes back as "Database=b;Server=a;".
				_connectString = _connectStringElements.Keys.Aggregate ("",
					(current, key) => $"{current}{key}={_connectStringElements[key]};");
				return _connectString;
			}
			set {
				_connectString = value;
				_connectStringElements = null;
			}
		}

		public string DbServer {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				return _dbServer;
			}
			set {
				if (_connectStringElements == null)
					ParseConnectString ();
				// Writes to whichever server key the string already uses; if it has neither, "data
				// source" is added.
				if (_connectStringElements.ContainsKey ("server"))
					_connectStringElements["server"] = _dbServer = value;
				else
					_connectStringElements["data source"] = _dbServer = value;
			}
		}

		public string DbName {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				return _dbName;
			}
			set {
				if (_connectStringElements == null)
					ParseConnectString ();
				// Same rule as DbServer: keeps an existing "database" key, otherwise writes
				// "initial catalog".
				if (_connectStringElements.ContainsKey ("database"))
					_connectStringElements["database"] = _dbName = value;
				else
					_connectStringElements["initial catalog"] = _dbName = value;
			}
		}

		public string DbTrustedConnection {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				return _dbTrustedConnection;
			}

			set {
				if (_connectStringElements == null)
					ParseConnectString ();
				_connectStringElements["trusted_connection"] = _dbTrustedConnection = value;
			}
		}

		public string DbIntegratedSecurity {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				return _dbIntegratedSecurity;
			}

			set {
				if (_connectStringElements == null)
					ParseConnectString ();
				_connectStringElements["integrated security"] = _dbIntegratedSecurity = value;
			}
		}

		private void ParseConnectString () {
			// The ordinal ignore-case comparer makes "Server" and "server" the same entry, and
			// ContainsKey in the setters matches either spelling.
			_connectStringElements = new SortedList<string, string> (StringComparer.OrdinalIgnoreCase);
			if (string.IsNullOrWhiteSpace (_connectString))
				return;
			// Empty pieces from ";;" or a trailing ';' are dropped, and elements without '=' are
			// skipped below.
			var elements = _connectString.Split (new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			foreach (var element in elements) {
				var delimiter = element.IndexOf ('=');
				if (delimiter>= 0) {
					var key = Strings.Trim (Strings.Substring (element, 0, delimiter));
					var value = Strings.Trim (Strings.Substring (element, delimiter + 1));
					if (!string.IsNullOrEmpty (key) && !key.In(StringComparison.OrdinalIgnoreCase, "Application Name")) {
						// Indexer assignment, so a repeated key keeps the last value seen.
						_connectStringElements[key] = value;
						if (key.In(StringComparison.OrdinalIgnoreCase, "data source", "server"))
							_dbServer = value;

						if (key.In(StringComparison.OrdinalIgnoreCase, "initial catalog", "database"))
							_dbName = value;

						if (key.In(StringComparison.OrdinalIgnoreCase, "trusted_connection"))
							_dbTrustedConnection = value;

						if (key.In(StringComparison.OrdinalIgnoreCase, "integrated security"))
							_dbIntegratedSecurity = value;
					}
				}
			}
			// Normalizes the stored text right after parsing, so it already matches what the
			// getter rebuilds.
			_connectString = _connectStringElements.Keys.Aggregate ("",
				(current, key) => $"{current}{key}={_connectStringElements[key]};");
		}

		public SortedList<string, string> ConnectStringElements {
			get {
				if (_connectStringElements == null)
					ParseConnectString ();
				return _connectStringElements;
			}
		}
	}
}
