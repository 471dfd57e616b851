/*
 * Declares a data model item as a settable name and path pair.
 */
namespace Valnonex.Pandora.Contracts.ContentWidget.Layout
{
    public interface IDataModelItem
    {
        string Name { get; set; }
        string Path { get; set; }
    }
}
