/*
 * Gives typed access to a stored print layout: the record gets its PDRPrintLayoutClassBase
 * fragment through the adapter, or null when it has none, and each property reads or writes one
 * column of that row through the base fragment's Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class PrintLayoutRecord : PandoraRecord
    {
        public PrintLayoutFragment Layout => Adapter?.GetFragment<PrintLayoutFragment>();
    }

    /// <summary>Row of class PDRPrintLayoutClassBase.</summary>
    public class PrintLayoutFragment : PandoraFragment
    {
        public PrintLayoutFragment() : base("PDRPrintLayoutClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Template
        {
            get => Get<string>("Template");
            set => Set("Template", value);
        }

        public bool ApplyTemplate
        {
            // With neither a bound row nor an adapter, Get returns default, so this reads false.
            get => Get<bool>("ApplyTemplate");
            set => Set("ApplyTemplate", value);
        }
    }
}
