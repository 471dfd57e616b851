// Stand-in for the Actipro SyntaxEditor library.
namespace ActiproSoftware.Text.Implementation
{
    public class TextSnapshot
    {
        public TextSnapshot(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; }

        public string GetText() => Text;
    }
}
