using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Common.Package
{
    /// <summary>
    /// A file sent along with a message (feedback screenshot, log file).
    /// </summary>
    [DataContract]
    public class FileAttachmentInfo
    {
        public enum FileAttachmentInfoFormat
        {
            Binary = 0,
            Text = 1
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public FileAttachmentInfoFormat Format { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
