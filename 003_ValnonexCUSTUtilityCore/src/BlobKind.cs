using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class MetaInfo
    {
        /// <summary>
        /// Typed binary data
        /// </summary>
        public enum BlobKind
        {
            /// <summary>
            /// Any binary data
            /// </summary>
            [Description("Any binary data")]
            [PickupInfo("46edd0da-9eff-ed11-90bf-484d7ef04b9c", 10)]
            Binary = 0,

            /// <summary>
            /// Timestamp
            /// </summary>
            [Description("Time-stamp")]
            [PickupInfo("47edd0da-9eff-ed11-90bf-484d7ef04b9c", 20)]
            TimeStamp = 1,

            /// <summary>
            /// File data
            /// </summary>
            [Description("File data")]
            [PickupInfo("48edd0da-9eff-ed11-90bf-484d7ef04b9c", 30)]
            File = 2,

            /// <summary>
            /// Zipped XML data
            /// </summary>
            [Description("Zipped XML")]
            [PickupInfo("49edd0da-9eff-ed11-90bf-484d7ef04b9c", 40)]
            ZippedXml = 3,

            /// <summary>
            /// Zipped arbitrary WF arguments
            /// </summary>
            [Description("Zipped Workflow Arguments")]
            [PickupInfo("4aedd0da-9eff-ed11-90bf-484d7ef04b9c", 50)]
            WorkflowArgs = 4,

            /// <summary>
            /// Zipped complete WF instance
            /// </summary>
            [Description("Zipped Workflow instance")]
            [PickupInfo("4bedd0da-9eff-ed11-90bf-484d7ef04b9c", 60)]
            ZippedWorkflow = 5,

            /// <summary>
            /// Serialized c# object
            /// </summary>
            [Description("Serialized C# object")]
            [PickupInfo("4cedd0da-9eff-ed11-90bf-484d7ef04b9c", 70)]
            StorageObject = 6,

            /// <summary>
            /// BMP-image
            /// </summary>
            [Description("BMP Image")]
            [PickupInfo("4dedd0da-9eff-ed11-90bf-484d7ef04b9c", 80)]
            Bitmap = 7,

            /// <summary>
            /// JPEG
            /// </summary>
            [Description("JPEG Image")]
            [PickupInfo("4eedd0da-9eff-ed11-90bf-484d7ef04b9c", 90)]
            Jpeg = 8,

            /// <summary>
            /// PNG
            /// </summary>
            [Description("PNG Image")]
            [PickupInfo("4fedd0da-9eff-ed11-90bf-484d7ef04b9c", 100)]
            Png = 9,

            /// <summary>
            /// Gif
            /// </summary>
            [Description("GIF Image")]
            [PickupInfo("50edd0da-9eff-ed11-90bf-484d7ef04b9c", 110)]
            Gif = 10,

            /// <summary>
            /// Data-Transfer object
            /// </summary>
            [Description("Data Transfer Object")]
            [PickupInfo("51edd0da-9eff-ed11-90bf-484d7ef04b9c", 120)]
            Dto = 11,
        }
    }
}
