// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A localizable text: its resource key, current value (HTML or plain) and plain form.</summary>
    public class ResourceDescriptor
    {
        public Guid Key { get; set; }
        public string Value { get; set; }
        public string PlainText { get; set; }
        public bool IsHtml { get; set; }
        /// <summary>Prefix of the workflow arguments that feed the text's placeholders.</summary>
        public string Prefix { get; set; }
        public ObjectReference ObjectReference { get; set; }

        public ResourceDescriptor Clone() => (ResourceDescriptor)MemberwiseClone();

        public override string ToString() => Value;
    }
}
