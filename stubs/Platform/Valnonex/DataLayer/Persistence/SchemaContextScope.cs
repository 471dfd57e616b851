// Stand-in for the application platform: selects the store (live or archive) for the calls inside it; the stand-in data layer has one store, so it only keeps the current context.
using System;

namespace Valnonex.DataLayer.Persistence
{
    public sealed class SchemaContextScope : IDisposable
    {
        [ThreadStatic] private static ArchiveContext? _current;
        private readonly ArchiveContext? _previous;

        public SchemaContextScope(ArchiveContext context)
        {
            _previous = _current;
            _current = context;
        }

        public static ArchiveContext Current => _current ?? ArchiveContext.Default;

        public void Dispose() => _current = _previous;
    }
}
