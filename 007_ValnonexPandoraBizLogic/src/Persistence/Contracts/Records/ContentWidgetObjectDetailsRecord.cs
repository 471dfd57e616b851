using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetObjectDetailsRecord : ContentWidgetDialogBaseRecord
    {
    }
}
