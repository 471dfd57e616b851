using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class EmailSignatureRecord : PandoraRecord
    {
        public EmailSignatureFragment Signature => Adapter?.GetFragment<EmailSignatureFragment>();
    }

    /// <summary>Row of class SVMEmailSignatureClassBase.</summary>
    public class EmailSignatureFragment : PandoraFragment
    {
        public EmailSignatureFragment() : base("SVMEmailSignatureClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public bool IsEnabled
        {
            get => Get<bool>("IsEnabled");
            set => Set("IsEnabled", value);
        }
    }
}
