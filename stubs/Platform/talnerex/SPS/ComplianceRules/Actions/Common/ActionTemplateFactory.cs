// Stand-in for the application platform (compliance rules): writes an action's template (its settings) as stored text.
using Newtonsoft.Json;

namespace talnerex.SPS.ComplianceRules.Actions.Common
{
    public static class ActionTemplateFactory
    {
        public static string SetActionTemplate(object template) => JsonConvert.SerializeObject(template);
    }
}
