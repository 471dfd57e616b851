// Stand-in for the application platform: turns objects of some types into JSON values.
using System;

namespace Valnonex.Common.Json
{
    public interface IJsonWriterAdapter
    {
        object AdaptToJson(object source);

        bool CanWriteType(Type type);
    }
}
