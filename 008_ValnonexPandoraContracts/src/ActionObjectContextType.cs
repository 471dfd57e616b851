/*
 * Says how many objects an action runs on: none, one or several.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ActionObjectContextType
    {
        NoContext = 0,
        SingleObject = 1,
        MultipleObjects = 2,
    }
}
