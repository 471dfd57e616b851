namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common
{
    /// <summary>
    /// A view model whose item list can be filtered by the text typed in a search box.
    /// </summary>
    public interface ISearchItemsContainer
    {
        void Search(string keyword);
    }
}
