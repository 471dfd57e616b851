/*
 * Shared constants for mobile management: subscriber name, location path separator, AirWatch
 * version numbers, a workflow GUID, and schema type and class names. GetWorkflowCommonClassId
 * reads a workflow descriptor's common class ID through the class reader.
 */
using System;
using talnerex.SPS.DataLayer;

namespace Valnonex.MobileManagement.BizLogic
{
    public static class Constants
    {
        public const string SubscriberName = "Valnonex Suite";
        public const string LocationPathSeparator = "/";

        /// <summary>
        /// AirWatch_5_17 is 1, so AirWatch_6_1 is 2 and no member has the value 0.
        /// </summary>
        public enum AirWatchVersion
        {
            AirWatch_5_17 = 1,
            AirWatch_6_1
        }

        /// <summary>
        /// GUID of Workflow - Activity - Provision Entollment
        /// </summary>
        public static readonly Guid EnrollmentProvisioningWorkflow = new Guid("8E1AB1E9-A919-E111-4789-005056C00008");

        public static Guid GetWorkflowCommonClassId(Guid wfDescriptorClassBaseId)
        {
            // Guid.Empty is passed to ParseGuid as the fallback value.
            return talnerex.SPS.Utility.ConvertHelper.ParseGuid(talnerex.SPS.DataLayer.DataReader.ClassReader.GetValue("PLWEWorkflowDescriptorClassBase", wfDescriptorClassBaseId, "T(PLSLWorkflowComponentClassCommon).ID"), Guid.Empty);
        }

        public static class Types
        {
            public const string Connector = "SPSConnectorTypeMDM";
            /// <summary>
            /// Looked up by name from the schema when Types is first used; Connector matches
            /// ConnectorInfo.MDM.ConfigTypeName.
            /// </summary>
            public static readonly Guid ConnectorId = SPSDataEngineSchemaReader.TypeGetIDFromName(Types.Connector);
        }

        public static class Classes
        {
            /// <summary>
            /// Same value as ConnectorInfo.MDM.DTSConfig.ConfigLocationClassName.
            /// </summary>
            public const string ConnectorLocation = "SPSConnectorClassMDMLocation";
            public const string AssetMobile = "SPSAssetClassMobile";
            public const string DevicePlatform = "SPSConnectorMDMDevicePlatform";
        }
        
    }
}
