// Stand-in for the application platform.
namespace Valnonex.WPF.Controls.Asql
{
    public enum AsqlEditorSourceState
    {
        Valid,
        Invalid,
    }
}
