// Stand-in for the application platform: schema facts the role security editor needs.
using System;
using talnerex.SPS.DataLayer;

namespace talnerex.SPS.BizLayer.Database
{
    public static class SecuritySchemaHelper
    {
        /// <summary>True for a type its schema meta information marks as a system type (meta key SystemType = True); such types get no role rules.</summary>
        public static bool IsSystemType(string typeName) =>
            typeName != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(typeName, out var type)
            && type.MetaInfo.TryGetValue("SystemType", out string value) && string.Equals(value, "True", StringComparison.OrdinalIgnoreCase);
    }
}
