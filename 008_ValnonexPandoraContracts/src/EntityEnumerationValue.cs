using System.Collections.Generic;
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Enumerationswert-Beschreibung (1:1 Abbild der C# enum)
    /// </summary>
    public class EntityEnumerationValue
    {
        /// <summary>
        /// DefaultValue(-1) is only metadata. The constructor leaves Value at 0.
        /// </summary>
        public EntityEnumerationValue()
        {
            // Starts empty so callers can add entries without a null check. A payload can still
            // set it to null through the setter.
            Extentions = new Dictionary<string, object>();
        }
        /// <summary>
        /// Enumerationswert
        /// </summary>
        [DefaultValue(-1)]
        public int Value { get; set; }

        /// <summary>
        /// Anzeigetext
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// True wenn eine Enumeration nur für das System benutzt wird
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Enumeration extension
        /// </summary>
        public Dictionary<string, object> Extentions { get; set; }
    }
}
