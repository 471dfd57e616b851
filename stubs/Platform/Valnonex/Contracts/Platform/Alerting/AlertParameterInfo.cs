// Stand-in for the application platform: a named parameter of an alert.
namespace Valnonex.Contracts.Platform.Alerting
{
    public class AlertParameterInfo
    {
        public AlertParameterInfo(string name, string value, bool isCustom = false)
        {
            Name = name;
            Value = value;
            IsCustom = isCustom;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public bool IsCustom { get; set; }
    }
}
