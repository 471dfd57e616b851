/*
 * Gives typed access to the single PDREmailSkinClassBase row of a stored document skin through
 * DocumentSkinFragment, which is null when the record has no adapter; each fragment property reads
 * and writes one column via the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class DocumentSkinRecord : PandoraRecord
    {
        public DocumentSkinFragment DocumentSkinFragment => Adapter?.GetFragment<DocumentSkinFragment>();
    }

    /// <summary>Row of class PDREmailSkinClassBase.</summary>
    public class DocumentSkinFragment : PandoraFragment
    {
        public DocumentSkinFragment() : base("PDREmailSkinClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        /// <summary>
        /// Default and DefaultPDF are two independent columns, and setting one does not touch the
        /// other.
        /// </summary>
        public bool Default
        {
            get => Get<bool>("Default");
            set => Set("Default", value);
        }

        public bool DefaultPDF
        {
            get => Get<bool>("DefaultPDF");
            set => Set("DefaultPDF", value);
        }
    }
}
