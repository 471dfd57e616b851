// Stand-in for the application platform: builds objects of some types from JSON values.
using System;

namespace Valnonex.Common.Json
{
    public interface IJsonReaderAdapter
    {
        object AdaptFromJson(Func<Type, object> fromJsonFactory);

        bool CanReadType(Type type);
    }
}
