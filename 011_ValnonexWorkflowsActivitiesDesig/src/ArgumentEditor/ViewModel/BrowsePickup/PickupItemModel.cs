namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowsePickup
{
    /// <summary>
    /// One pick-list entry offered in the static pick-list view: the shown name and the stored
    /// value.
    /// </summary>
    public class PickupItemModel
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
