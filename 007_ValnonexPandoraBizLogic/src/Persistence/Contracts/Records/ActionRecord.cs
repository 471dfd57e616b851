/*
 * Maps an action object of the data layer: the record reaches two fragments through its Adapter,
 * and ActionItemFragment wraps a PDRActionClassBase row whose typed properties each pass a column
 * name to the base Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ActionRecord : PandoraRecord
    {
        /// <summary>
        /// Null when the record has no Adapter, because of the null-conditional access.
        /// </summary>
        public ActionItemFragment ActionItemFragment => Adapter?.GetFragment<ActionItemFragment>();
        /// <summary>
        /// Also null when Adapter is null; both properties ask the Adapter on every read, and
        /// nothing is cached on the record.
        /// </summary>
        public ControllerFragment ControllerFragment => Adapter?.GetFragment<ControllerFragment>();
    }

    /// <summary>Row of class PDRActionClassBase.</summary>
    public class ActionItemFragment : PandoraFragment
    {
        public ActionItemFragment() : base("PDRActionClassBase")
        {
        }

        public string InternalName
        {
            get => Get<string>("InternalName");
            set => Set("InternalName", value);
        }

        public string ImplementationType
        {
            get => Get<string>("ImplementationType");
            set => Set("ImplementationType", value);
        }

        public Guid Widget
        {
            get => Get<Guid>("Widget");
            set => Set("Widget", value);
        }

        public Guid? ServiceOperation
        {
            get => Get<Guid?>("ServiceOperation");
            set => Set("ServiceOperation", value);
        }

        public string ConfirmationMessage
        {
            get => Get<string>("ConfirmationMessage");
            set => Set("ConfirmationMessage", value);
        }

        public bool OpenDialogOnSuccess
        {
            get => Get<bool>("OpenDialogOnSuccess");
            set => Set("OpenDialogOnSuccess", value);
        }
    }
}
