// Stand-in for the application platform: the inventory service's result of a catalogue (LIS) download.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Valnonex.Inventory.Contracts
{
    [DataContract(Namespace = "")]
    [KnownType(typeof(Commands.LisUpdateSettings))]
    public class LisUpdateResult
    {
        [DataMember(Order = 0, EmitDefaultValue = false)] public List<LisUpdateError> Errors { get; set; }
        [DataMember(Order = 1)] public object Settings { get; set; }
        [DataMember(Order = 2)] public int SentRecords { get; set; }
        [DataMember(Order = 3)] public int SentDataLengthInKB { get; set; }
        [DataMember(Order = 4)] public DateTime UploadStart { get; set; }
        [DataMember(Order = 5)] public DateTime UploadEnd { get; set; }
        [DataMember(Order = 6)] public int ReceivedRecords { get; set; }
        [DataMember(Order = 7)] public int ReceivedDataLengthInKB { get; set; }
        [DataMember(Order = 8)] public DateTime DownloadStart { get; set; }
        [DataMember(Order = 9)] public DateTime DownloadEnd { get; set; }
    }
}
