// Stand-in for the application platform: a JSON reader and writer adapter of one type.
using System;

namespace Valnonex.Common.Json
{
    public interface IJsonAdapter<T> : IJsonWriterAdapter, IJsonReaderAdapter
    {
        object AdaptToJson<TSource>(TSource source) where TSource : T;

        TSource AdaptFromJson<TSource>(Func<Type, object> fromJsonFactory) where TSource : T;

        TSource MapFromJson<TSource>(Func<Type, object> fromJsonFactory, TSource source) where TSource : T;
    }
}
