// Stand-in for the Telerik UI for WPF library.
using System.Collections;
namespace Telerik.Windows.Data
{
    public interface IGroup
    {
        object Key { get; }
        IEnumerable Items { get; }
    }
}
