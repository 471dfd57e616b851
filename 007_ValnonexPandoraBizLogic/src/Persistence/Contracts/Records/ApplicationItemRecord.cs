/*
 * Maps an application object: ApplicationItemRecord reaches its PDRApplicationClassBase row
 * through the Adapter, and ApplicationFragment exposes four of that row's columns as typed
 * properties, each read and written by column name through the base Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ApplicationItemRecord : PandoraRecord
    {
        public ApplicationFragment Application => Adapter?.GetFragment<ApplicationFragment>();
    }

    /// <summary>Row of class PDRApplicationClassBase.</summary>
    public class ApplicationFragment : PandoraFragment
    {
        public ApplicationFragment() : base("PDRApplicationClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        /// <summary>
        /// Position is int?, so a caller can store null as well as a number.
        /// </summary>
        public int? Position
        {
            get => Get<int?>("Position");
            set => Set("Position", value);
        }

        public string VisibilityCondition
        {
            get => Get<string>("VisibilityCondition");
            set => Set("VisibilityCondition", value);
        }
    }
}
