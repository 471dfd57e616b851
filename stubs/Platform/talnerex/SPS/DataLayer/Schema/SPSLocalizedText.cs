// Stand-in for the application platform: a text of the editable schema by language (LCID).
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema
{
    public class SPSLocalizedText
    {
        private readonly Dictionary<int, string> _texts = new Dictionary<int, string>();

        public SPSLocalizedText(string defaultText)
        {
            DefaultText = defaultText;
        }

        public string DefaultText { get; set; }

        public string this[int lcid]
        {
            get => _texts.TryGetValue(lcid, out string text) ? text : DefaultText;
            set => _texts[lcid] = value;
        }
    }
}
