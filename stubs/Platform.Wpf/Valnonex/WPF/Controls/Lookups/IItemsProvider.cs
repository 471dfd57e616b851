// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System.Collections;
namespace Valnonex.WPF.Controls.Lookups
{
    public interface IItemsProvider
    {
        IEnumerable GetItems(string searchText);
    }
}
