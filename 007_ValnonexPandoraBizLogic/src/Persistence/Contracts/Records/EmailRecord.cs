/*
 * Wraps a stored email descriptor whose single DWPEmailDescriptorClassBase row is reached through
 * Email, which is null when the record has no adapter; each fragment property reads or writes one
 * column through the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class EmailRecord : PandoraRecord
    {
        public EmailFragment Email => Adapter?.GetFragment<EmailFragment>();
    }

    /// <summary>Row of class DWPEmailDescriptorClassBase.</summary>
    public class EmailFragment : PandoraFragment
    {
        public EmailFragment() : base("DWPEmailDescriptorClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string ExpressionEmailConfiguration
        {
            get => Get<string>("ExpressionEmailConfiguration");
            set => Set("ExpressionEmailConfiguration", value);
        }

        /// <summary>
        /// Not nullable, so where Get falls back to default(T) a missing template reads as
        /// Guid.Empty.
        /// </summary>
        public Guid DocumentTemplate
        {
            get => Get<Guid>("DocumentTemplate");
            set => Set("DocumentTemplate", value);
        }
    }
}
