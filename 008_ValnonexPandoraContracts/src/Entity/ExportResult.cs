using System;

namespace Valnonex.Pandora.Contracts.Entity
{
    /// <summary>
    /// Content holds the whole exported file as bytes in memory. FileName and ContentType describe
    /// that same file.
    /// </summary>
    public class ExportResult
    {
        /// <summary>
        /// Returns the conten that needs to be exported
        /// </summary>
        public Byte[] Content { get; set; }

        /// <summary>
        /// Returns the fiel name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Returns the valid content type
        /// </summary>
        public string ContentType { get; set; }
    }
}
