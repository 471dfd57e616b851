// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System;
using System.Collections;
namespace Valnonex.WPF.Controls.Lookups
{
    public class DefaultItemsProvider : IItemsProvider
    {
        private readonly Func<string, IEnumerable> _search;

        public DefaultItemsProvider(Func<string, IEnumerable> search)
        {
            _search = search;
        }

        public IEnumerable GetItems(string searchText) => _search(searchText);
    }
}
