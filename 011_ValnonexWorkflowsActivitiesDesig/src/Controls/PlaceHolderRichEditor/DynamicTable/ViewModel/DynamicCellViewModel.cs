/*
 * Wraps one DynamicCell model so a WPF editor can bind to the cell's text and formatting. The
 * formatting and text properties read and write straight through to the model, and most setters
 * call RaisePropertyChanged only when the value actually differs. Font weight, style and family
 * each appear twice, once as a WPF value and once as a string, and either setter keeps the model's
 * pair in step. The owning DynamicColumnViewModel builds the cell, and the cell takes its table ID
 * from that column's parent. The column later swaps the cell's model back through RollbackChanges.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    public class DynamicCellViewModel : ViewModelBase
    {
        /// <summary>
        /// Owning column; in the constructor, its Parent supplies TableID.
        /// </summary>
        private DynamicColumnViewModel _dynamicColumnVm;
        private DynamicCell _model;
        /// <summary>
        /// Current entry of the font size picker. Its Model is copied into the cell model's
        /// CellFontSize.
        /// </summary>
        private FontSizeViewModel _selectedFontSize;


        /// <summary>
        /// Leaves _model unset, so the model-backed properties need the two-argument constructor
        /// before they are read.
        /// </summary>
        public DynamicCellViewModel()
        {
        }

        public DynamicCellViewModel(DynamicCell model, DynamicColumnViewModel dynamicColumnVm)
        {
            _model = model;
            _dynamicColumnVm = dynamicColumnVm;
            // Going through the SelectedFontSize setter also brings FontSize in line with the
            // stored CellFontSize.
            SelectedFontSize = new FontSizeViewModel(_model.CellFontSize);
            // Reading Parent.ID requires the column to have its parent assigned before this cell
            // is created.
            TableID = _dynamicColumnVm.Parent.ID;
        }

        public DynamicCell Model { get { return _model; } }
        public Guid TableID { get; set; }
        public DynamicColumnViewModel DynamicColumnVm { get { return _dynamicColumnVm; } }

        /// <summary>
        /// Specifies the fontweight used for the text
        /// </summary>
        public FontWeight FontWeight
        {
            get { return _model.FontWeight; }
            set
            {
                if (value != _model.FontWeight)
                {
                    _model.FontWeight = value;
                    // Keeps the string twin in step, so a weight set from the UI is also visible
                    // through FontWeightStr.
                    _model.FontWeightStr = _model.FontWeight.ToString();
                    RaisePropertyChanged(() => FontWeight);
                }
            }
        }

        public string FontWeightStr
        {
            get { return _model.FontWeightStr; }
            set
            {
                // Null or empty strings are ignored, and the current weight stays as it is.
                if (_model.FontWeightStr != value && !string.IsNullOrEmpty(value))
                {
                    _model.FontWeightStr = value;
                    // The string is converted, e.g. "Bold" to the Bold weight, and handed to the
                    // FontWeight setter. That setter writes ToString of the result back into
                    // FontWeightStr and raises the change.
                    FontWeight = (FontWeight)new FontWeightConverter().ConvertFromString(_model.FontWeightStr);
                }
            }
        }


        /// <summary>
        /// Specifies the fontstyle used for the text
        /// </summary>
        public FontStyle FontStyle
        {
            get { return _model.FontStyle; }
            set
            {
                if (value != _model.FontStyle)
                {
                    _model.FontStyle = value;
                    _model.FontStyleStr = _model.FontStyle.ToString();
                    RaisePropertyChanged(() => FontStyle);
                }
            }
        }

        public string FontStyleStr
        {
            get { return _model.FontStyleStr; }
            set
            {
                // Same rule as FontWeightStr: null or empty text is ignored, and a new name is
                // converted and passed to the FontStyle setter.
                if (_model.FontStyleStr != value && !string.IsNullOrEmpty(value))
                {
                    _model.FontStyleStr = value;
                    FontStyle = (FontStyle)new FontStyleConverter().ConvertFromString(_model.FontStyleStr);
                }
            }
        }

        public TextDecorationCollection TextDecoration
        {
            get { return _model.TextDecoration; }
            set
            {
                if (value != _model.TextDecoration)
                {
                    _model.TextDecoration = value;
                    RaisePropertyChanged(() => TextDecoration);
                }
            }
        }


        public string Value
        {
            get { return _model.Value; }
            set
            {
                if (value != _model.Value)
                {
                    _model.Value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Specifies the size of the text
        /// </summary>
        public double FontSize
        {
            get { return _model.FontSize; }
            set
            {
                if (value != _model.FontSize)
                {
                    _model.FontSize = value;
                    RaisePropertyChanged(() => FontSize);
                }
            }
        }


        public FontSizeViewModel SelectedFontSize
        {
            get { return _selectedFontSize; }
            set
            {
                // A null selection is ignored, although the notification below still fires.
                if (value != null)
                {
                    _selectedFontSize = value;

                    //set the cells font size model
                    _model.CellFontSize = _selectedFontSize.Model;
                    //and sync up the font size of cell so its rendererd correctly on editor
                    if (_selectedFontSize != null && _selectedFontSize.FontSize != FontSize)
                    {
                        FontSize = _selectedFontSize.FontSize;
                    }
                }

                RaisePropertyChanged(() => SelectedFontSize);
            }
        }

        /// <summary>
        /// Specifies the fontfamily used for the text.
        /// The fontfamily is not serialized, instead the
        /// FontFamilyStr property is used.
        /// </summary>
        [XmlIgnore]
        public FontFamily FontFamily
        {
            get { return _model.FontFamily; }
            set
            {
                if (value != _model.FontFamily)
                {
                    _model.FontFamily = value;
                    // Also writes the string form that the summary names as the serialized one.
                    _model.FontFamilyStr = _model.FontFamily.ToString();
                    RaisePropertyChanged(() => FontFamily);
                }
            }
        }
        
        public string FontFamilyStr
        {
            get { return _model.FontFamilyStr; }
            set
            {
                // Unlike the weight and style strings, this setter has no empty check and no
                // equality check. Each assignment builds a new FontFamily and passes it to the
                // FontFamily setter.
                _model.FontFamilyStr = value;
                FontFamily = new FontFamily(_model.FontFamilyStr);
            }
        }

        /// <summary>
        /// Specifies the forecolor used for text
        /// </summary>
        public Color Foreground
        {
            get { return _model.Foreground; }
            set
            {
                if (value != _model.Foreground)
                {
                    _model.Foreground = value;
                    RaisePropertyChanged(() => Foreground);
                }
            }
        }

        public Color Background
        {
            get { return _model.Background; }
            set
            {
                if (value != _model.Background)
                {
                    _model.Background = value;
                    RaisePropertyChanged(() => Background);
                }
            }
        }

        /// <summary>
        /// Replaces the wrapped model without raising notifications.
        /// DynamicColumnViewModel.RollbackChanges calls this for its header and data cells.
        /// </summary>
        public void RollbackChanges(DynamicCell from)
        {
            _model = from;
        }
    }
}
