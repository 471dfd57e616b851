/*
 * Display strings for five UI concepts, one string property each, all null until set.
 */
namespace Valnonex.Pandora.Contracts
{
    public class UiDisplayNames
    {
        public string DataQuery { get; set; }

        public string DatasetView { get; set; }

        public string Preview { get; set; }

        public string Dialog { get; set; }

        public string NavigationItem { get; set; }
    }
}
