using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class MetaInfo
    {
        /// <summary>
        /// Typed bool
        /// </summary>
        public enum BoolKind
        {
            /// <summary>
            /// Check box display
            /// </summary>
            [Description("Check")]
            [PickupInfo("bc0c8751-d1b3-45ab-8c15-cf174cbd18fb", 0)]
            Check = 0,

            /// <summary>
            /// True/False
            /// </summary>
            [Description("True-False")]
            [PickupInfo("3999883b-3cbb-4179-97b8-11c42ae38beb", 1)]
            TrueFalse = 1,

            /// <summary>
            /// Yes/No
            /// </summary>
            [Description("Yes-No")]
            [PickupInfo("ede0cfea-5688-4b71-a310-b1b896c3c877", 2)]
            YesNo = 2,

            /// <summary>
            /// On/Off
            /// </summary>
            [Description("On-Off")]
            [PickupInfo("8c418d8f-7889-4dc6-b266-4e6ad0d597a5", 3)]
            OnOff = 3,

            /// <summary>
            /// Ok/Cancel
            /// </summary>
            [Description("OK-Cancel")]
            [PickupInfo("58285ae7-4d2f-45d4-8363-837e19c4e704", 4)]
            OkCancel = 4,

            /// <summary>
            /// Ok/Failed
            /// </summary>
            [Description("OK-Failed")]
            [PickupInfo("13fe6dc9-7051-4dc1-9a73-494c10cc313a", 5)]
            OkFailed = 5,

            /// <summary>
            /// Apply/Dismiss
            /// </summary>
            [Description("Apply-Dismiss")]
            [PickupInfo("4b87e4d0-5748-4b46-a69a-bfec0b0e68a8", 6)]
            ApplyDismiss = 6
        }
    }
}
