// Stand-in for the application platform: the data object of a compliance rule (type SPSComplianceRuleType).
using System;
using talnerex.SPS.DataLayer;

namespace talnerex.SPS.ComplianceRules.Base.Core.Type
{
    public class SPSComplianceRuleType
    {
        private readonly Guid _objectId;

        public SPSComplianceRuleType(Guid objectId)
        {
            _objectId = objectId;
        }

        /// <summary>The stored object (loaded on each read).</summary>
        public SPSObject DataObject => ObjectRequest.GetSPSObject(SPSDataEngineSchemaReader.TypeGetIDFromName("SPSComplianceRuleType"), _objectId);
    }
}
