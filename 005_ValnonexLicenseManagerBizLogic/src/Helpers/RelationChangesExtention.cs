/*
 * Turns the changed items of a RelationChanges into AttributeChange records under one attribute
 * key. Each item's software display text is read with a separate ClassReader lookup.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using talnerex.LicenseManager.BizLogic.Common.DataContracts;
using Valnonex.Contracts.LicenseManagement.DataContracts;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.DataReader;

namespace Valnonex.LicenseManager.BizLogic.Helpers
{
    [ExcludeFromCodeCoverage]
    public static class RelationChangesExtention
    {

        /// <summary>
        /// Read once at type initialization: this is the display expression configured for the
        /// software class, used to fetch each item's text.
        /// </summary>
        public static string SoftwareDisplayString = SPSDataEngineSchemaReader.ClassGetMetaInfo("SPSSoftwareClassBase", "DisplayExpression");

        public static AttributeChange[] ConvertToAttributeChange(this RelationChanges changes, string attributeKey)
        {
            var ret = new List<AttributeChange>();

            foreach (var item in changes.ChangedItems)
            {
                var displayString = ClassReader.GetValue("SPSSoftwareClassBase", item.Id, SoftwareDisplayString).ToString();

                // The display text goes to DisplayString for added items and to
                // TemplateDisplayString for removed ones. Any other status leaves both empty,
                // although the lookup still runs.
                var attrChange = new AttributeChange()
                {
                    Name = attributeKey,
                    RelationId = item.Id,
                    Status = item.Status,
                    TemplateValue = item.Id,
                    DisplayString = item.Status == RelationStatus.Added ? displayString : string.Empty,
                    TemplateDisplayString = item.Status == RelationStatus.Removed ? displayString : string.Empty,
                };
                ret.Add(attrChange);
            }

            return ret.ToArray();
        }

 
    }
}
