// Stand-in for the application platform: one fragment (row) of a class, read and written by column.
using System;

namespace Valnonex.Common
{
    public interface IDbFragment
    {
        Guid ID { get; }

        object this[string column] { get; set; }

        /// <summary>Writes the fragment (insert or update).</summary>
        void Update();
    }
}
