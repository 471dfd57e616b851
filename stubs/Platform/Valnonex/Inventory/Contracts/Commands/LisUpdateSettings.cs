// Stand-in for the application platform: the inventory service's settings of a catalogue (LIS) update command.
using System.Runtime.Serialization;

namespace Valnonex.Inventory.Contracts.Commands
{
    [DataContract(Namespace = "")]
    public class LisUpdateSettings
    {
        [DataMember(Order = 0)] public bool DownloadFullPack { get; set; }
        [DataMember(Order = 1)] public bool NoDownload { get; set; }
        [DataMember(Order = 2)] public bool SendFingerprints { get; set; }
        [DataMember(Order = 3)] public bool SendLicenses { get; set; }
        [DataMember(Order = 4)] public bool SendClassifiedData { get; set; }
        [DataMember(Order = 5)] public string ServerHost { get; set; }
    }
}
