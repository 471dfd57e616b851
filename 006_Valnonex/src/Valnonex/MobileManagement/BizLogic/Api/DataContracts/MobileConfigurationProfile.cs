/*
 * Carries one configuration profile as plain settable properties, several in Text/Value pairs such
 * as AssignmentTypeText and AssignmentTypeValue, plus two read-only properties computed on each
 * read from RemovalDisallowed and RelatedDeviceIds.
 */
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    public class MobileConfigurationProfile
    {
        /// <summary>
        /// Always the inverse of RemovalDisallowed; it has no setter, so change RemovalDisallowed
        /// instead.
        /// </summary>
        public bool AllowRemoval
        {
            get { return !RemovalDisallowed; }
        }

        public string AssignmentTypeText { get; set; }
        public int AssignmentTypeValue { get; set; }
        public string Description { get; set; }
        public string DeviceLiabilityText { get; set; }
        public int DeviceLiabilityValue { get; set; }
        public long Id { get; set; }
        public string ImportanceText { get; set; }
        public int ImportanceValue { get; set; }
        public bool IsActive { get; set; }
        public bool IsManaged { get; set; }
        public bool IsPublished { get; set; }
        public int ManagedById { get; set; }
        public string ManagedByName { get; set; }
        public string ModelName { get; set; }
        public string MinimumOperatingSystem { get; set; }
        public string Name { get; set; }
        public string Platform { get; set; }
        public int[] RelatedDeviceIds { get; set; }
        public bool RemovalDisallowed { get; set; }
        public string SensitivityText { get; set; }
        public int SensitivityValue { get; set; }
        public int Version { get; set; }

        public string CommaSeparatedRelatedDeviceIds
        {
            get
            {
                // A null array gives an empty string rather than an exception.
                if (RelatedDeviceIds == null) return string.Empty;

                // Starts from a seed comma and appends each id followed by a comma, so [3, 7]
                // yields ",3,7," and an empty array yields ",".
                return RelatedDeviceIds.Aggregate(",",
                    (current, relatedDeviceId) => current + (relatedDeviceId + @","));
            }
        }
    }
}
