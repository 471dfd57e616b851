/*
 * Hands out loggers from one shared SortedList keyed by name, with a sentinel key for the unnamed
 * default, so LoggerManager creates each one once. Before each first creation, the config
 * provider's bin folder override is pointed at the application base path plus "bin". CoreLogger
 * lazily takes the logger named "CUSTUtilityCore".
 */
using System.Collections.Generic;
using System.IO;
using talnerex.SPS.Instrumentation;

namespace Valnonex.CUSTUtility.Core
{
	public class LoggerSingleton
	{
		private const string DefaultLoggerKey = "____DefaultLogger";

		private static SortedList<string, ILogger> _loggers = new SortedList<string, ILogger>();
		public static ILogger _coreLogger = null;

		public static ILogger Logger
		{
			get
			{
				if (!_loggers.TryGetValue(DefaultLoggerKey, out ILogger result))
				{
					talnerex.SPS.Config.Provider.Instance.OverrideApplicationBinFolder = Path.Combine(talnerex.SPS.Config.Provider.Instance.ApplicationBasePath, "bin");
					result = LoggerManager.GetLog();
					_loggers[DefaultLoggerKey] = result;
				}

				return result;
			}
		}

		public static ILogger NamedLogger(string name = null)
		{
			// Blank or whitespace names fall back to the default key, so NamedLogger("  ") and
			// Logger return the same cached instance.
			if (string.IsNullOrWhiteSpace(name))
				name = null;

			string key = name ?? DefaultLoggerKey;

			if (!_loggers.TryGetValue(key, out ILogger result))
			{
				talnerex.SPS.Config.Provider.Instance.OverrideApplicationBinFolder = Path.Combine(talnerex.SPS.Config.Provider.Instance.ApplicationBasePath, "bin");
				result = string.IsNullOrWhiteSpace(name) ? LoggerManager.GetLog() : LoggerManager.GetLog(name);
				_loggers[key] = result;
			}

			return result;
		}

		public static ILogger CoreLogger
		{
			get => _coreLogger ?? (_coreLogger = NamedLogger("CUSTUtilityCore"));
			// Assigning null makes the next get fetch the cached "CUSTUtilityCore" logger again.
			set => _coreLogger = value;
		}
	}
}
