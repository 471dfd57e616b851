using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class MetaInfo
    {
        /// <summary>
        /// Numeric
        /// </summary>
        public enum NumericKind
        {
            /// <summary>
            /// Any number
            /// </summary>
            [Description("Any Number")]
            [PickupInfo("33d36970-6290-4a1c-b791-61230d774a99", 0)]
            Number = 0,

            /// <summary>
            /// Integer
            /// </summary>
            [Description("Integer Number")]
            [PickupInfo("a98e2110-e3f7-4086-827c-c82055ed255f", 1)]
            IntegerNumber = 1,

            /// <summary>
            /// Real
            /// </summary>
            [Description("Floating-point Number")]
            [PickupInfo("65ee29a8-e4e5-47de-9d5e-734477392207", 2)]
            RealNumber = 2,

            /// <summary>
            /// LCID
            /// </summary>
            [Description("Language Code")]
            [PickupInfo("d21bda80-b6f4-411a-a73b-a7bdddfbb8de", 10)]
            Lcid = 10,

            /// <summary>
            /// Country Code
            /// </summary>
            [Description("Country Code")]
            [PickupInfo("d54c5cbb-a123-456f-83aa-c0da33b796bc", 11)]
            Country = 11,

            /// <summary>
            /// Order by integer
            /// </summary>
            [Description("Sorting Position")]
            [PickupInfo("645ecfee-cceb-42ff-acea-fbc6bf24ce5b", 20)]
            SortingPosition = 20,

            /// <summary>
            /// Semantic versioning
            /// </summary>
            [Description("Versioning")]
            [PickupInfo("b233493f-e5d5-43ee-b655-2428e35ac2f9", 30)]
            Versioning = 30,

            /// <summary>
            /// Enumeration item
            /// </summary>
            [Description("Enumeration Reference")]
            [PickupInfo("0d70ffcd-3d49-4f43-8918-1e5483ceddf7", 40)]
            EnumReference = 40,

            /// <summary>
            /// Duration in seconds
            /// </summary>
            [Description("Period of Seconds")]
            [PickupInfo("db4d8871-3638-45ef-ac69-1551cddf9394", 50)]
            PeriodSeconds = 50,

            /// <summary>
            /// Duration in miuntes
            /// </summary>
            [Description("Period of Minutes")]
            [PickupInfo("b45534d5-7faf-4ba8-8b6f-96f0faab1cb6", 51)]
            PeriodMinutes = 51,

            /// <summary>
            /// Duration in hours
            /// </summary>
            [Description("Period of Hours")]
            [PickupInfo("1038bc04-9f01-41b3-870c-ab35d43a4545", 52)]
            PeriodHours = 52,

            /// <summary>
            /// Duration in days
            /// </summary>
            [Description("Period of Days")]
            [PickupInfo("f1204336-e992-44ee-93b2-8f03d5ce80eb", 53)]
            PeriodDays = 53,

            /// <summary>
            /// Duration in months
            /// </summary>
            [Description("Period of Months")]
            [PickupInfo("ce1071b6-9332-4458-a14a-485993673a07", 54)]
            PeriodMonths = 54,

            /// <summary>
            /// Duration in years
            /// </summary>
            [Description("Period of Years")]
            [PickupInfo("76385f1f-0ca1-49b0-b14b-d799e0186b6d", 55)]
            PeriodYears = 55
        }
    }
}
