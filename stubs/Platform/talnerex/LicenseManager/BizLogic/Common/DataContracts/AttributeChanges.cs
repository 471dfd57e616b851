// Stand-in for the application platform: the legacy licence-management engine's change of one attribute.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class AttributeChanges
    {
        public AttributeChanges(string name, string oldValue, string newValue)
        {
            Name = name;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Name { get; }
        public string OldValue { get; }
        public string NewValue { get; }
    }
}
