// Stand-in for the application platform: one item of a progress chain the portal shows for a process.
using System;
using System.Runtime.Serialization;

namespace talnerex.SPS.Contracts.Portal.DataContracts
{
    [DataContract]
    public class ProgressChainItem
    {
        [DataMember] public string Title { get; set; }
        [DataMember] public string Text1 { get; set; }
        [DataMember] public string Text2 { get; set; }
        [DataMember] public string Icon { get; set; }
        [DataMember] public string ImageUrl { get; set; }
        [DataMember] public bool IsActiveStep { get; set; }
        [DataMember] public bool Failed { get; set; }
        [DataMember] public DateTime? CreatedDate { get; set; }
        [DataMember] public ProgressChainItem[] ChildItems { get; set; }
    }
}
