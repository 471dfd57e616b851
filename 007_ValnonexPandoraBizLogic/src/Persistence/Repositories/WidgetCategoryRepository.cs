/*
 * Lists widget categories read straight from the category class, ordered by title; the repository
 * has no write operations.
 */
using System;
using System.Data;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Widget categories from class PDRWidgetCategoryClass (the category ID is the fragment ID, as its translations are keyed).</summary>
    public class WidgetCategoryRepository : IWidgetCategoryRepository
    {
        private readonly IDbProvider _dbProvider;

        public WidgetCategoryRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// Field&lt;string&gt; returns null for NULL columns, so Title, Description and Image may
        /// be null; the ID column must not be NULL for Field&lt;Guid&gt;.
        /// </summary>
        public WidgetCategoryInfo[] GetAll() =>
            _dbProvider.GetUnsecureData("PDRWidgetCategoryClass", "ID, Title, Description, Image",
                new QueryOptions { OrderBy = new[] { new Order { Column = "Title" } } },
                r => new WidgetCategoryInfo
                {
                    Id = r.Field<Guid>("ID"),
                    Title = r.Field<string>("Title"),
                    Description = r.Field<string>("Description"),
                    Image = r.Field<string>("Image"),
                });
    }
}
