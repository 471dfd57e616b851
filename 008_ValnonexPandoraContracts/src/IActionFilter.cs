namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Filters actions for a given context
    /// </summary>
    public interface IActionFilter
    {
        /// <summary>
        /// Gets the actions for the given context
        /// </summary>
        /// <param name="context">The actions context</param>
        /// <returns>The filtered actions</returns>
        ActionInfo[] GetActions(ActionsContext context);
    }
}
