// Stand-in for the application platform: the registry of JSON adapters the service layer serializes with.
namespace Valnonex.Common.Json
{
    public interface IJsonAdapterProvider
    {
        /// <summary>Adds an adapter (a reader, a writer or both); registering one type twice throws.</summary>
        void Register(object adapter);

        /// <summary>The reader adapter of a type (null when none).</summary>
        IJsonReaderAdapter GetReaderAdapter<T>();

        /// <summary>The writer adapter of a type (null when none).</summary>
        IJsonWriterAdapter GetWriterAdapter<T>();
    }
}
