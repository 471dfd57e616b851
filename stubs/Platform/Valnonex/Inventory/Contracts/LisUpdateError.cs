// Stand-in for the application platform: the inventory service's error of a catalogue (LIS) download.
using System.Runtime.Serialization;

namespace Valnonex.Inventory.Contracts
{
    [DataContract(Namespace = "")]
    public class LisUpdateError
    {
        [DataMember(Order = 0)] public string Message { get; set; }
        [DataMember(Order = 1, EmitDefaultValue = false)] public string Details { get; set; }
        [DataMember(Order = 2, EmitDefaultValue = false)] public string Solution { get; set; }
    }
}
