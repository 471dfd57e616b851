/*
 * Carries a dialog action's id, widget type, entity, raw data and a query-string-like Parameters
 * text. ParseParameters decodes that text into a new dictionary on every call, and
 * GetParameterArrayValue reads one comma-separated Guid list from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Contracts.Dialog
{
    public class DialogActionContext : BehaviorActionContext
    {
        public Guid DialogId { get; set; }
        public ContentWidgetType WidgetType { get; set; }
        public string EntityName { get; set; }
        public bool IsNewObject { get; set; }
        public string RawData { get; set; }
        public string Parameters { get; set; }
        public Dictionary<string, object> Context { get; set; }

        public DialogActionContext(Guid dialogId, string rawData = null)
        {
            DialogId = dialogId;
            RawData = rawData;
        }

        public Dictionary<string, string> ParseParameters()
        {
            if (Parameters == null)
            {
                return new Dictionary<string, string>();
            }

            // Pieces without '=' are dropped, and only the text before the first '=' and between
            // the first and second '=' is kept, so "a=1&b&c=2=3" gives a→1 and c→2; a repeated
            // name makes ToDictionary throw.
            return Parameters.Split('&').Where(param => param.Contains("="))
                .ToDictionary(param => param.Split('=')[0], param => param.Split('=')[1]);
        }
        /// <summary>
        /// Gets the uid parameter array value if exists else empty.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        public Guid[] GetParameterArrayValue(string parameterName)
        {
            if (!ParseParameters().TryGetValue(parameterName, out var value))
            {
                return Array.Empty<Guid>();
            }

            var result = new List<Guid>();

            // Entries that fail Guid.TryParse are skipped, so a list with one malformed entry and
            // two valid ones yields two Guids.
            foreach (var s in value.Split(','))
            {
                if (Guid.TryParse(s, out var guid))
                {
                    result.Add(guid);
                }
            }

            return result.ToArray();
        }
    }
}
