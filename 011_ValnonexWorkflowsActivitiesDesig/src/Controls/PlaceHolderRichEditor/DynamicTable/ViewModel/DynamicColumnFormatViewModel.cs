/*
 * Wraps a DynamicColumnFormat, which is a format string with an example, for binding in a format
 * picker. Equality and hashing use only the Format string, so two wrappers around different models
 * with the same format compare equal. ToString shows the format as the display text.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    public class DynamicColumnFormatViewModel : ViewModelBase
    {
        private DynamicColumnFormat _model;

        public DynamicColumnFormatViewModel(string format, string example) : this(new DynamicColumnFormat(format, example))
        {
        }

        public DynamicColumnFormatViewModel(DynamicColumnFormat model)
        {
            // A null model is replaced with an empty DynamicColumnFormat, so Format and Example
            // never read through a null reference.
            if (model != null)
            {
                _model = model;
            }
            else
            {
                _model = new DynamicColumnFormat();
            }
        }

        public DynamicColumnFormat Model
        {
            get { return _model; }
        }

        public string Format
        {
            get { return _model.Format; }
            set
            {
                _model.Format = value;
                RaisePropertyChanged(() => Format);
            }
        }

        public string Example
        {
            get { return _model.Example; }
            set
            {
                _model.Example = value;
                RaisePropertyChanged(() => Example);
            }
        }

        public override bool Equals(object obj)
        {
            var cmpModel = obj as DynamicColumnFormatViewModel;
            if (cmpModel != null)
            {
                // Only the format string decides equality; Example is ignored.
                return Format == cmpModel.Format;
            }
            // Objects of any other type fall back to the base comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // A null format hashes to 0, which stays consistent with Equals treating two null
            // formats as equal.
            return Format == null ? 0 : Format.GetHashCode();
        }

        public override string ToString()
        {
            return Format;
        }
    }
}
