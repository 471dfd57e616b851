// Stand-in for the application platform: the global resource manager (no resources here: a key stands for itself).
using System;

namespace Valnonex.Resources
{
    public static class GRM
    {
        public static ResHelper GetHelper(Type type) => new ResHelper(type);

        public static string GetString(Type type, string key) => new ResHelper(type).GetTypeString(key);

        public static string GetString(string key) => key;
    }
}
