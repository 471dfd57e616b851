// Stand-in for the application platform: the process-wide type adapter factory.
using System;

namespace Valnonex.Common.DomainModel
{
    public static class TypeAdapterFactory
    {
        private static ITypeAdapterFactory _current;

        public static void SetCurrent(ITypeAdapterFactory factory)
        {
            _current = factory;
        }

        /// <summary>An adapter of the current factory; throws when none was set.</summary>
        public static ITypeAdapter CreateAdapter()
        {
            if (_current == null)
                throw new InvalidOperationException("No type adapter factory has been set.");
            return _current.Create();
        }
    }
}
