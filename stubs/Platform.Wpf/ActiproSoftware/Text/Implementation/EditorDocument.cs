// Stand-in for the Actipro SyntaxEditor library.
namespace ActiproSoftware.Text.Implementation
{
    public class EditorDocument
    {
        public bool IsReadOnly { get; set; }

        public string Text { get; set; }

        public TextSnapshot CurrentSnapshot => new TextSnapshot(Text);
    }
}
