using System;

namespace Valnonex.Pandora.Contracts.ContentWidget
{

    /// <summary>
    /// Represents dashboard category information 
    /// </summary>
    public class WidgetCategoryInfo
    {

        /// <summary>
        /// Get or sets Dashboard Category id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Get or sets Dashboard Category title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Get or sets Dashboard Category description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Get or sets Dashboard Category image
        /// </summary>
        public string Image { get; set; }

    }
}
