using Valnonex.Workflows.Activities.Common.Managers;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    /// <summary>
    /// A workflow variable or argument offered in the variable lists; two items are the same when
    /// their names are.
    /// </summary>
    public class VariableItem
    {
        public string Name { get; set; }

        public ReferenceItem ReferenceItem { get; set; }

        public override bool Equals(object obj)
        {
            return obj is VariableItem other && string.Equals(Name, other.Name);
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
