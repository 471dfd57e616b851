namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    /// <summary>
    /// A placeholder offered for insertion: the stored name ("prefix;variable") and the text shown.
    /// </summary>
    public class PlaceHolderItem
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public override string ToString()
        {
            return DisplayName ?? Name;
        }
    }
}
