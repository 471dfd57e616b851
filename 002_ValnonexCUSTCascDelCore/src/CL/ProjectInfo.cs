/*
 * Holds fixed lists of the type, class and pickup names this assembly works with, and checks
 * whether a name is in a list by exact, case-sensitive lookup with Array.IndexOf.
 */
namespace Valnonex.CUSTCascDel.Core.CL
{
    public class ProjectInfo
    {
        public static readonly string ProjectName = @"";

        public static readonly string[] AvailableTypes = new string[] {
			 "CUSTM42DeletionType",
		};

        public static readonly string[] AvailableClasses = new string[] {
			 "CUSTM42DeletionClassBase",
			 "CUSTM42DeletionClassTarget",
			 "SPSCommonClassBase",
		};

        public static readonly string[] AvailablePickups = new string[] {
			 "PLWEWorkflowEngineValidityPickup",
			 "SPSCommonPickupObjectStateReason",
			 "SPSCommonPickupObjectStatus",
		};

        public static bool IsTypeAvailable(string typeName)
        {
            // IndexOf returns -1 when the name is absent, so a null name or one cased differently,
            // such as "custm42deletiontype", yields false.
            return (System.Array.IndexOf(AvailableTypes, typeName) > -1);
        }

        public static bool IsClassAvailable(string className)
        {
            return (System.Array.IndexOf(AvailableClasses, className) > -1);
        }

        public static bool IsPickupAvailable(string pickupName)
        {
            return (System.Array.IndexOf(AvailablePickups, pickupName) > -1);
        }
    }
}
