/*
 * Describes one library document by author, file name, format, issue date and title. Issued is a
 * non-nullable DateTime.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// A document of the software library.
    /// </summary>
    public class DocumentInfo
    {
        public string Author { get; set; }
        public string FileName { get; set; }
        public string Format { get; set; }
        public DateTime Issued { get; set; }
        public string Title { get; set; }
    }
}
