// Stand-in for the application platform: the JSON adapter registry (first adapter that can read or write a type).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Common.Json
{
    public class JsonAdapterProvider : IJsonAdapterProvider
    {
        private readonly List<object> _adapters = new List<object>();

        public void Register(object adapter)
        {
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            if (_adapters.Any(a => a.GetType() == adapter.GetType()))
                throw new InvalidOperationException("Adapter " + adapter.GetType().FullName + " is already registered");
            _adapters.Add(adapter);
        }

        public IJsonReaderAdapter GetReaderAdapter<T>() => _adapters.OfType<IJsonReaderAdapter>().FirstOrDefault(a => a.CanReadType(typeof(T)));

        public IJsonWriterAdapter GetWriterAdapter<T>() => _adapters.OfType<IJsonWriterAdapter>().FirstOrDefault(a => a.CanWriteType(typeof(T)));
    }
}
