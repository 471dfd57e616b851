/*
 * Fixed names for the MDM connector: its type and class names, the staging database name, the
 * install key and the staging-import package files. All values are static, and the staging
 * database name is the only one read from configuration.
 */
using AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.DeviceDataService.V_6_1;
using talnerex.SPS.Contracts.AssetManager;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Instrumentation;

namespace Valnonex.MobileManagement.BizLogic
{
    public class ConnectorInfo
    {
        public class MDM
        {
            public const string ConfigTypeName = "SPSConnectorTypeMDM";
            /// <summary>
            /// Read once when the class is first used, with "M42Staging" passed as the default, so
            /// later configuration changes are not seen here.
            /// </summary>
            public static string StagingDB = talnerex.SPS.Config.Provider.Instance.GetString("valnonex.WPM.Connectors-MDMStagingDB", "M42Staging");
            public const string ImportPackageName = "SPSNet Staging Import from MDM";
            public const string DTSDirectory = "MDM\\";
            public static string PackageXmlName = "StagingImportFromMDM.xml";
            public static string ImportDTSName = "SPSNet Staging Import from MDM.dts";
            /// <summary>
            /// Built when the type is initialized, e.g. "MDM\\" + "StagingImportFromMDM.xml" gives
            /// MDM\StagingImportFromMDM.xml. Assigning PackageXmlName or ImportDTSName later does
            /// not update these.
            /// </summary>
            public static string PackageXml = DTSDirectory + PackageXmlName;
            public static string ImportDTS = DTSDirectory + ImportDTSName;

            public const string InstalledKey = "MDMConnector-installed";

            
            public class DTSConfig
            {
                public const string ConfigClassName = "SPSConnectorClassMDM";                
                public const string ConfigLocationClassName = "SPSConnectorClassMDMLocation";
            }
        }
    }
}
