/*
 * Says where an entity action shows; Hide is zero, so a default value hides it.
 */
namespace Valnonex.Pandora.BizLogic
{
    public enum EntityActionVisibility
    {
        Hide = 0,
        SearchPageOnly = 1,
        DialogOnly = 2,
        Visible = 3,
    }
}
