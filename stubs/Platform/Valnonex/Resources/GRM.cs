// Stand-in for the application platform: the global resource manager (no resources here: a key stands for itself).
using System;

namespace Valnonex.Resources
{
    public static class GRM
    {
        public static ResHelper GetHelper(Type type) => new ResHelper(type);

        public static string GetString(Type type, string key) => new ResHelper(type).GetTypeString(key);

        public static string GetString(string key) => key;

        /// <summary>The text of <paramref name="key"/> in <paramref name="culture"/>; the stand-in holds one text per key.</summary>
        public static string GetString(Type type, string key, System.Globalization.CultureInfo culture) => GetString(type, key);

        /// <summary>A global resource of an assembly: no resources are held here, so the key itself, or null with NullIfNotFound.</summary>
        public static string GetGlobalResourceString(string assemblyName, string key, ResourceRetrievingOption option) =>
            option == ResourceRetrievingOption.NullIfNotFound ? null : key;
    }
}
