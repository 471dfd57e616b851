namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// A tree node that stands for one stored record.
    /// </summary>
    public interface IStaticTreeViewItemViewModel
    {
        string Id { get; set; }

        string DisplayString { get; }
    }
}
