namespace Valnonex.Pandora.Contracts
{
    using System;

    /// <summary>
    /// Object, welches für die Schnellsuche benutzt wird.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// Bestimmt, ob ein ErgebnisElement in der Schnellsuche angezeigt wird.
        /// false = wird im Ergebnis (+"Alle Ergebnisse anzeigen") angezeigt
        /// true = wird zusätzlich in der Suchleiste (ohne "Alle Ergebnisse anzeigen") angezeigt
        /// </summary>
        public bool IsQuickPick { get; set; }

        /// <summary>
        ///     Gets or sets the image path.
        /// </summary>
        /// <value>The image path.</value>
        public string Image { get; set; }

        /// <summary>
        ///     Gets or sets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public string Icon { get; set; }

        /// <summary>
        ///     Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        ///     Gets or sets the rating.
        /// </summary>
        /// <value>The rating.</value>
        public string Rating { get; set; }

        /// <summary>
        ///     Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public string Color { get; set; }

        /// <summary>
        ///     Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        ///     Gets or sets the object id.
        /// </summary>
        /// <value>The object id.</value>
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public long TimeStamp { get; set; }
    }
}
