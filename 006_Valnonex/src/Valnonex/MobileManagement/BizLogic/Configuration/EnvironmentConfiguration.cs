/*
 * Reads the optional ImportServiceGatewayType app setting once, in the static constructor, from
 * the config file that sits beside this assembly. When the file or the setting is missing or
 * empty, the property stays null.
 */
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Valnonex.MobileManagement.BizLogic.Configuration
{
    public static class EnvironmentConfiguration
    {
        static EnvironmentConfiguration()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            AssemblyName asmName = asm.GetName();
            var binDir = Path.GetDirectoryName(asm.Location);
            var configPath = Path.Combine(binDir, asmName.Name + ".dll.config");
            if (File.Exists(configPath) ) 
            {
                // OpenExeConfiguration appends ".config" to the path it is given, so for an
                // assembly named Foo it opens Foo.dll.config, the file checked above.
                System.Configuration.Configuration conf = System.Configuration.ConfigurationManager.OpenExeConfiguration(Path.Combine(binDir, asmName.Name + ".dll"));
                var xmlSetting = conf.AppSettings.Settings["ImportServiceGatewayType"];
                if (xmlSetting != null && !string.IsNullOrEmpty(xmlSetting.Value))
                {
                    ImportServiceGatewayType = xmlSetting.Value;
                }
            }
        }

        public static string ImportServiceGatewayType { get; private set; }

        internal static readonly string MDMUnitTestsHost = "mdm_unit_tests_host_name";
    }
}
