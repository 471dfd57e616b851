// Stand-in for the application platform: the named parameters of an ASQL request or command.
using System.Collections;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer
{
    /// <summary>Parameters (@Name) of a request; handed to SQLite as they are.</summary>
    public class AsqlParameterCollection : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _items = new List<KeyValuePair<string, object>>();

        public void Add(string name, object value) => _items.Add(new KeyValuePair<string, object>(name, value));

        public void Add(string name, AttributeType type, object value) => Add(name, value);

        public void Add(string name, Valnonex.Contracts.Platform.Schema.DataContracts.AttributeType type, object value) => Add(name, value);

        public int Count => _items.Count;

        public void Clear() => _items.Clear();

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
