/*
 * Carries a file name and comment with the entity, object id or ids, and attribute it binds to.
 */
using System;

namespace Valnonex.Pandora.Contracts.Entity
{
    public class FileInfo
    {
        public string entity { get; set; }

        public Guid objectId { get; set; }

        public string objectIds { get; set; }

        public string fileName { get; set; }

        public string comment { get; set; }

        public string bindAttribute { get; set; }

    }
}
