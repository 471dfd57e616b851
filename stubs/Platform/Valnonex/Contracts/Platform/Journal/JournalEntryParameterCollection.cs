// Stand-in for the application platform: the parameters of a journal entry.
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Contracts.Platform.Journal
{
    public class JournalEntryParameterCollection : List<JournalEntryParameterBase>
    {
        public void AddStringParameter(string name, string value) => Add(new JournalEntryParameter(name, value));

        public JournalEntryParameterBase GetParameterByName(string name) => this.FirstOrDefault(p => p.Name == name);

        /// <summary>Reads parameters stored as a JSON object of name to value (the form the journal stores).</summary>
        public static JournalEntryParameterCollection Deserialize(string json)
        {
            var result = new JournalEntryParameterCollection();
            foreach (var property in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
            {
                var token = property.Value;
                object value = token.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (object)token.ToObject<int>() : token.Type == Newtonsoft.Json.Linq.JTokenType.Null ? null : token.ToString();
                result.Add(new JournalEntryParameter(property.Name, value));
            }
            return result;
        }
    }
}
