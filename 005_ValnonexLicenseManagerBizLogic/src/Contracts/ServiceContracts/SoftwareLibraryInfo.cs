using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The licence library of a software.
    /// </summary>
    public class SoftwareLibraryInfo
    {
        public DocumentInfo[] Documents { get; set; }
        public System.Net.HttpStatusCode ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
    }
}
