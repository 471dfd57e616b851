// Stand-in for the application platform: a failure of the persistence layer (a query or a save the database refused).
using System;

namespace Valnonex.Persistence
{
    public class PersistenceException : Exception
    {
        public PersistenceException(string message) : base(message)
        {
        }

        public PersistenceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
