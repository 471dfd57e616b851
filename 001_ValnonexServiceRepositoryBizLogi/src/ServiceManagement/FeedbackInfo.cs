using System.Runtime.Serialization;
using Valnonex.ServiceRepository.Common.Package;

namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    /// <summary>
    /// Feedback of a user about an application, with attached files.
    /// </summary>
    [DataContract]
    public class FeedbackInfo
    {
        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public string Context { get; set; }

        [DataMember]
        public int Rating { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public FileAttachmentInfo[] Files { get; set; }
    }
}
