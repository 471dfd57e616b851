/*
 * Keeps one fixed, ordered list of sixteen font size view models, filled once by the static
 * constructor and shared by every caller in the process. The static FontSizes property and the
 * instance GetFontSizes method hand out that same collection, so a change made through either is
 * seen everywhere. GetFontSizeVm finds an entry by its FontSize value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable
{
    public class FontSizeDataProvider
    {
        private static ObservableCollection<FontSizeViewModel> _fontSizes = new ObservableCollection<FontSizeViewModel>();

        public static ObservableCollection<FontSizeViewModel> FontSizes => _fontSizes;

        static FontSizeDataProvider()
        {
            _fontSizes = new ObservableCollection<FontSizeViewModel>();
            // Order matters: the column editor takes FontSizes[0], this first entry, as the
            // default font size for a new column.
            _fontSizes.Add(new FontSizeViewModel(8, 10.67));
            _fontSizes.Add(new FontSizeViewModel(9, 12));
            _fontSizes.Add(new FontSizeViewModel(10, 13.34));
            _fontSizes.Add(new FontSizeViewModel(11, 14.67));
            _fontSizes.Add(new FontSizeViewModel(12, 16));
            _fontSizes.Add(new FontSizeViewModel(14, 18.67));
            _fontSizes.Add(new FontSizeViewModel(16, 21.33));
            _fontSizes.Add(new FontSizeViewModel(18, 24));
            _fontSizes.Add(new FontSizeViewModel(20, 26.67));
            _fontSizes.Add(new FontSizeViewModel(22, 29.33));
            _fontSizes.Add(new FontSizeViewModel(24, 32));
            _fontSizes.Add(new FontSizeViewModel(26, 34.67));
            _fontSizes.Add(new FontSizeViewModel(28, 37.33));
            _fontSizes.Add(new FontSizeViewModel(36, 48));
            _fontSizes.Add(new FontSizeViewModel(48, 64));
            _fontSizes.Add(new FontSizeViewModel(72, 96));
        }

        public ObservableCollection<FontSizeViewModel> GetFontSizes()
        {
            return _fontSizes;
        }

        /// <summary>
        /// Single compares with ==, so the argument must match an entry's FontSize exactly; it
        /// throws InvalidOperationException when no entry or more than one entry matches.
        /// </summary>
        public static FontSizeViewModel GetFontSizeVm(double fontSize)
        {
            return _fontSizes.Single(f => f.FontSize == fontSize);
        }
    }
}
