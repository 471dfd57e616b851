/*
 * Holds a filter expression either as a strict parameter list or as a legacy string, never both,
 * and serializes itself to JSON with Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    [JsonObject]
    class FilterExpressionConverter
    {
        private StrictExpression _strictExpression;
        private string _legacyExpression;

        /// <summary>
        /// Always written, even when false, so a reader can tell the two forms apart.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsStrict { get; private set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public StrictExpression StrictExpression
        {
            get => _strictExpression;
            // Setting either expression clears the other and sets IsStrict, so the last one
            // assigned wins, also during deserialization.
            set
            {
                _strictExpression = value;
                _legacyExpression = null;
                IsStrict = true;
            }
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LegacyExpression
        {
            get => _legacyExpression;
            set
            {
                _legacyExpression = value;
                _strictExpression = null;
                IsStrict = false;
            }
        }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    [JsonObject]
    class StrictExpression
    {
        [JsonProperty]
        public IEnumerable<object> Params { get; set; }
    }
}
