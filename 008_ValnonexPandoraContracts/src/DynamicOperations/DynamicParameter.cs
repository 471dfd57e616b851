/*
 * Holds one named parameter whose value may be of any type.
 */
namespace Valnonex.Pandora.Contracts.DynamicOperations
{
    public class DynamicParameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
