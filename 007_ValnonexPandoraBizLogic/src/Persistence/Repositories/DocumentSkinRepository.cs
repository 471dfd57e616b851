/*
 * Sets which PDREmailSkinClassBase row is the default skin, or the default PDF skin, with one
 * UPDATE over the whole table.
 */
using System;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>The default flags of class PDREmailSkinClassBase (skin = fragment ID).</summary>
    public class DocumentSkinRepository : RepositoryBase, IDocumentSkinRepository
    {
        public DocumentSkinRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        /// <summary>
        /// Every row gets 1 or 0 in one statement, so at most one row is the default; an unknown id
        /// clears the flag on all rows.
        /// </summary>
        public void SetDefault(Guid skinId) => Sql("UPDATE PDREmailSkinClassBase SET [Default] = CASE WHEN ID = @id THEN 1 ELSE 0 END", ("@id", skinId));

        public void SetDefaultPDF(Guid skinId) => Sql("UPDATE PDREmailSkinClassBase SET DefaultPDF = CASE WHEN ID = @id THEN 1 ELSE 0 END", ("@id", skinId));
    }
}
