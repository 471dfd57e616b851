// Stand-in for the application platform: a record transformation applied to every object of one fragment (class) in a record's JSON form.
using System;
using Newtonsoft.Json.Linq;

namespace Valnonex.DataLayer.Persistence.Json.Transformation
{
    /// <summary>
    /// The record's JSON holds the fragment under its class name, as one object or an array of objects (a multi
    /// fragment); each is handed to the conversion.
    /// </summary>
    public class BaseFragmentTransformation : IRecordTransformation
    {
        private readonly string _fragmentName;
        private readonly Action<JObject> _toDialog;
        private readonly Action<JObject> _fromDialog;

        public BaseFragmentTransformation(string fragmentName, Action<JObject> toDialog, Action<JObject> fromDialog)
        {
            _fragmentName = fragmentName;
            _toDialog = toDialog;
            _fromDialog = fromDialog;
        }

        public void ToDialog(JObject record) => Apply(record, _toDialog);

        public void FromDialog(JObject record) => Apply(record, _fromDialog);

        private void Apply(JObject record, Action<JObject> conversion)
        {
            JToken fragment = record[_fragmentName];
            if (fragment is JObject single) conversion(single);
            else if (fragment is JArray many)
                foreach (JObject item in many.Children<JObject>()) conversion(item);
        }
    }
}
