// Stand-in for the application platform: the resources of one type; returns the key when no resource holds it.
using System;

namespace Valnonex.Resources
{
    public class ResHelper
    {
        public ResHelper(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        /// <summary>The text of <paramref name="key"/> for <see cref="Type"/>, formatted with <paramref name="args"/>; the key itself when no resource holds it.</summary>
        public string GetTypeString(string key, params object[] args) => args == null || args.Length == 0 ? key : string.Format(key, args);

        /// <summary>The text of <paramref name="key"/> among the resources of <see cref="Type"/>'s assembly; the key itself when none holds it.</summary>
        public string GetAsmString(string key, params object[] args) => GetTypeString(key, args);
    }
}
