/*
 * Request body listing, per type name, the object ids an action is run on.
 */
using System;

namespace Valnonex.Pandora.Contracts.Action
{
    public class ActionExecuteData
    {
        public ActionExecuteDataEntry[] Objects { get; set; }
    }

    public class ActionExecuteDataEntry
    {
        public Guid[] ObjectIds { get; set; }
        public string TypeName { get; set; }
    }
}
