/*
 * Serializable enum of MIME types with implicit values 0 to 4 in declaration order, so OctetStream
 * is the default; each member's Description attribute holds its MIME type string.
 */
using System;
using System.Runtime.Serialization;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    [DataContract]
    public enum ServiceConnectionMimeType
    {
        [EnumMember] [System.ComponentModel.Description("application/octet-stream")] OctetStream,
        [EnumMember] [System.ComponentModel.Description("application/pdf")] Pdf,
        [EnumMember] [System.ComponentModel.Description("image/png")] Png,
        [EnumMember] [System.ComponentModel.Description("image/jpeg")] Jpeg,
        [EnumMember] [System.ComponentModel.Description("text/plain")] Text
    }
}
