// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
namespace Valnonex.WPF.Controls.Lookups
{
    public enum ItemSearchPattern
    {
        StartsWith,
        Contains
    }
}
