/*
 * Links an action to a service operation id, a confirmation message and a dialog flag.
 */
using System;

namespace Valnonex.Pandora.Contracts.Action
{
    public class ActionServiceOperationInfo
    {
        public Guid ServiceOperation { get; set; }
        public string ConfirmationMessage { get; set; }
        public bool OpenDialogOnSuccess { get; set; }
    }
}
