// Stand-in for the application platform: a text given as a resource key (with its assembly and arguments) to localize when shown.
namespace Valnonex.Contracts.Common
{
    public class ValueLocalizationInfo
    {
        public ValueLocalizationInfo(string assemblyName, string key, params string[] arguments)
        {
            AssemblyName = assemblyName;
            Key = key;
            Arguments = arguments;
        }

        public string AssemblyName { get; }

        public string Key { get; }

        public string[] Arguments { get; }
    }
}
