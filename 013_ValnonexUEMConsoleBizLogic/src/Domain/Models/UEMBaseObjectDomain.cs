using System;

namespace Valnonex.UEMConsole.Domain.Models
{
    /// <summary>
    /// An object of the service store: ObjectID is the object, ID its main fragment.
    /// </summary>
    public class UEMBaseObjectDomain
    {
        public Guid ObjectID { get; set; }

        public Guid ID { get; set; }
    }
}
