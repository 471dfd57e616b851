// Stand-in for the application platform: reads configuration values from the global configuration table.
using System.Collections.Generic;
using Stubs.Data;

namespace Valnonex.Common.Configuration
{
    public class SPSConfigurationReader
    {
        /// <summary>The value of a key of PDRDwpConfigurationClass, or null.</summary>
        public string Read(string key)
        {
            if (!SqlDb.TableExists("PDRDwpConfigurationClass")) return null;
            object value = SqlDb.Scalar("SELECT [Value] FROM PDRDwpConfigurationClass WHERE [Key] = @key", new Dictionary<string, object> { { "@key", key } });
            return value as string;
        }
    }
}
