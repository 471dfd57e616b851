// Stand-in for the application platform: the legacy licence-management engine's IDs of the schema classes and types it uses.
using System;
using talnerex.SPS.DataLayer;

namespace talnerex.LicenseManager.BizLogic.Components.Utility
{
    public static class DataSchemaHelper
    {
        public static Guid SCIApplicationClassId => SPSDataEngineSchemaReader.ClassGetIDFromName("SCIApplicationClassBase");
        public static Guid SCIApplicationTypeId => SPSDataEngineSchemaReader.TypeGetIDFromName("SCIApplicationType");
        public static Guid SCIApplicationUsageClassBaseId => SPSDataEngineSchemaReader.ClassGetIDFromName("SCIApplicationUsageClassBase");
        public static Guid SCIApplicationUsageTypeId => SPSDataEngineSchemaReader.TypeGetIDFromName("SCIApplicationUsageType");
        public static Guid SPSCommonClassBaseId => SPSDataEngineSchemaReader.ClassGetIDFromName("SPSCommonClassBase");
    }
}
