namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Stellt vorhandene Funktionen die an einer Entität mit dem angemeldten Benutzer durchgeführt werden können bereit.
    /// </summary>
    public class EntityOperationPermissions
    {
        /// <summary>
        /// Die Entität auf die die Berechtigungen angifft.
        /// </summary>
        /// <value>
        /// Zeichenket
        /// </value>
        public string EntityName { get; set; }

        /// <summary>
        /// Löschen
        /// </summary>
        /// <value>
        /// Boolean
        /// </value>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Erstellung
        /// </summary>
        /// <value>
        /// Boolean
        /// </value>
        public bool CanCreate { get; set; }

        /// <summary>
        /// Lesezugriff
        /// </summary>
        /// <value>
        /// Boolean
        /// </value>
        public bool CanRead { get; set; }

        /// <summary>
        /// Editieren
        /// </summary>
        /// <value>
        /// Boolean
        /// </value>
        public bool CanEdit { get; set; }
    }
}
