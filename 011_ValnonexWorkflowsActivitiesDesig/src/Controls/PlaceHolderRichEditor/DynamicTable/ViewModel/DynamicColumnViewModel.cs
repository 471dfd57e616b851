/*
 * Binds one column of a dynamic document table to the editor. It wraps a DynamicColumn model, owns
 * view models for the column's header and data cells, and tracks the width the user types as a
 * masked string. Typing into MaskedWidth runs UpdateWidthInfo, which checks the text against the
 * parent table's mode and writes IsWidthFlexible and Width into the model. Percent mode applies
 * when the parent's IsWidth100 is set; otherwise up to four digits are allowed. Each Width change
 * is passed to the parent through UpdateWidth. Setting AttributeType picks a default alignment and
 * a column type. The column type decides whether a format can be chosen, and it feeds
 * ColumnFormatObjectDataProvider its method parameters. RollbackChanges swaps in another model and
 * refreshes the bindings by hand.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Xml.Serialization;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    /// <summary>
    /// Represents a VM for DynamicColumn which holds info about the column we need to display in the document.
    /// </summary>
    public class DynamicColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Percent-mode pattern: up to four digits and an optional single trailing %. So "", "%",
        /// "50%" and "1234" all match, while "12345" and "5%%" do not.
        /// </summary>
        private static Regex _columnWidth100RegxExpr = new Regex("^[\\d]{0,4}%{0,1}$", RegexOptions.Compiled);
        /// <summary>
        /// Fixed-mode pattern: one to four digits and nothing else. So "120" matches, but "" and
        /// "50%" do not.
        /// </summary>
        private static Regex _columnWidthFixedRegxExpr = new Regex("^[\\d]{1,4}$", RegexOptions.Compiled);
        private DynamicTableViewModel _parent;
        private bool _isCustomWidthEnabled;
        private DynamicColumn _model;
        private DynamicCellViewModel _dynamicCellHeader;
        private DynamicCellViewModel _dynamicCellData;
        private ObjectDataProvider _columnFormatObjectDataProvider;
        private Type _columnType;
        private DynamicColumnFormatViewModel _format;
        /// <summary>
        /// True only for columns made by the parameterless constructor, which creates no header or
        /// data cell.
        /// </summary>
        private bool _isBlank;
        /// <summary>
        /// Text shown in the width box, held apart from the model's Width because the two forms
        /// differ, e.g. "25%" against 25.
        /// </summary>
        private string _maskedWidth;
        
        public DynamicColumnViewModel()
        {
            _model = new DynamicColumn();
            // Set before Alias so that its setter returns early instead of writing to the header
            // cell, which is still null.
            _isBlank = true;
            Alias = "No sorting";
            IsCustomWidthEnabled = true;
        }

        public DynamicColumnViewModel(DynamicTableViewModel parent, DynamicColumn model)
        {
            // The parent is assigned first for two reasons. Each DynamicCellViewModel built below
            // reads this column's Parent.ID, and UpdateWidthInfo later reads the parent's
            // IsWidth100. Both dereference it.
            _parent = parent;
            _model = model;
            Format = new DynamicColumnFormatViewModel(_model.Format);
            // The ColumnType setter calls UpdateColumnFormatObjectDataProvider. The provider is
            // still null at this point, so that call only raises IsColumnFormatEnabled and keeps
            // the Format just set.
            ColumnType = DataTypeManager.Instance.GetGeneralType(_model.AttributeType);
            DynamicCellHeader = CreateDynamicCell(_model.DynamicCellHeader);
            DynamicCellData = CreateDynamicCell(_model.DynamicCellData);
            _isBlank = false;
            // Rebuilds the mask text from the stored width: flexible with Width 25 gives "25%",
            // flexible with -1 gives "%", and fixed 120 gives "120". The MaskedWidth setter then
            // parses this text back through UpdateWidthInfo. Text the parent mode accepts yields
            // the same Width, and text it rejects leaves the model alone.
            if (IsWidthFlexible)
            {
                if (Width > -1)
                {
                    MaskedWidth = string.Format("{0}%", Width);
                }
                else
                {
                    MaskedWidth = "%";
                }
            }
            else
            {
                MaskedWidth = Width.ToString();
            }

            IsCustomWidthEnabled = true;
        }
        /// <summary>
        /// view model to model
        /// </summary>
        private void UpdateWidthInfo()
        {
            // An empty box means a flexible column, with mask "%" and Width -1. _maskedWidth is
            // written directly so the MaskedWidth setter does not run this method again.
            if (string.IsNullOrEmpty(MaskedWidth))
            {
                this.IsWidthFlexible = true;
                _maskedWidth = "%";
                RaisePropertyChanged(() => MaskedWidth);
                this.Width = -1;
            }
            else if (IsWidthFormatValid(_parent.IsWidth100, MaskedWidth))
            {
                // In percent mode, "40%" gives a flexible column with Width 40, and a lone "%"
                // gives Width -1. Digits without % give a fixed Width in either mode, e.g. "40"
                // becomes 40. IsWidthFlexible is set before Width, so it already holds when the
                // Width setter calls Parent.UpdateWidth.
                if (_parent.IsWidth100 && MaskedWidth.EndsWith("%"))
                {
                    this.IsWidthFlexible = true;
                    if (MaskedWidth.Length == 1)
                    {
                        Width = -1;
                    }
                    else
                    {
                        Width = Convert.ToDouble(MaskedWidth.Remove(MaskedWidth.Length - 1));
                    }
                }
                else
                {
                    this.IsWidthFlexible = false;
                    this.Width = Convert.ToDouble(MaskedWidth);
                }
            }
        }

        private DynamicCellViewModel CreateDynamicCell(DynamicCell cellModel)
        {   
            return new DynamicCellViewModel(cellModel, this);
        }

        /// <summary>
        /// The ColumnType setter calls this on each assignment. For a formattable column, the
        /// provider's method parameters are replaced with ColumnType and then AttributeType, in
        /// that order. For any other column that has a provider, Format is cleared, which also
        /// clears the model's format.
        /// </summary>
        public void UpdateColumnFormatObjectDataProvider()
        {
            if (ColumnFormatObjectDataProvider != null && IsColumnFormatEnabled)
            {
                // DeferRefresh holds the provider's refresh until the using block ends. The
                // provider therefore requeries once, with both parameters in place, rather than
                // after each Clear or Add.
                using (ColumnFormatObjectDataProvider.DeferRefresh())
                {
                    if (ColumnFormatObjectDataProvider.MethodParameters.Count > 0)
                    {
                        ColumnFormatObjectDataProvider.MethodParameters.Clear();
                    }
                    ColumnFormatObjectDataProvider.MethodParameters.Add(this.ColumnType);
                    ColumnFormatObjectDataProvider.MethodParameters.Add(this.AttributeType);
                }
            }
            else if (ColumnFormatObjectDataProvider != null)
            {
                this.Format = null;
            }

            RaisePropertyChanged(() => IsColumnFormatEnabled);
        }

        #region properties
        /// <summary>
        /// Fills an empty Alias from the last segment of a dotted expression, e.g.
        /// "Order.Customer.Name" gives "Name". An expression without a dot, or a column that
        /// already has an alias, is left as it is.
        /// </summary>
        public void UpdateColumnAliasFromExpression(string expression)
        {
            if (!string.IsNullOrEmpty(expression) && string.IsNullOrEmpty(Alias))
            {
                var lastDot = expression.LastIndexOf(".");
                if (lastDot > -1)
                {
                    Alias = expression.Substring(lastDot + 1);
                }
            }
        }

        /// <summary>
        /// Boolean, Guid and Enum align left; the numeric types and Date align right; anything else
        /// is centred. The AttributeType setter calls this, so each type assignment overwrites any
        /// alignment chosen earlier.
        /// </summary>
        private void SetDefaultAlignmnetBasedOnType()
        {
            switch (this.AttributeType)
            {
                case AttributeType.Boolean:
                case AttributeType.Guid:
                case AttributeType.Enum:
                    Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Left;
                    break;
                case AttributeType.Double:
                case AttributeType.Float:
                case AttributeType.Integer:
                case AttributeType.Long:
                case AttributeType.Decimal:
                    Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
                    break;
                case AttributeType.Date:
                    Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Right;
                    break;
                default:
                    Alignment = Telerik.Windows.Documents.Layout.RadTextAlignment.Center;
                    break;
            }
        }

        public string MaskedWidth
        {
            get
            {
                return _maskedWidth;
            }
            set
            {
                if (_maskedWidth != value)
                {
                    _maskedWidth = value;
                    UpdateWidthInfo();
                    RaisePropertyChanged(() => MaskedWidth);
                }
            }
        }

        public bool IsTableWidth100
        {
            // False when no parent is set.
            get { return _parent != null ? _parent.IsWidth100 : false; }
        }

        public bool IsWidthEditingEnabled 
        { 
            // The width box is editable only for a fixed-width column whose expression is set.
            get { return !IsWidthFlexible && IsColumnSelected; } 
        }

        public bool IsBlank
        {
            get { return _isBlank; }
        }

        public DynamicColumn Model { get { return _model; } }

        public bool IsColumnFormatEnabled
        {
            get
            {
                // Formats are offered for the DateTime, float and double column types, and for the
                // Decimal attribute type.
                return ColumnType == typeof(DateTime) || ColumnType == typeof(float) || ColumnType == typeof(double) ||
                AttributeType == AttributeType.Decimal;
            }
        }

        public bool IsColumnSelected { get { return !string.IsNullOrEmpty(Expression); } }

        public Telerik.Windows.Documents.Layout.RadTextAlignment Alignment
        {
            get { return _model.Alignment; }
            set
            {
                if (_model.Alignment != value)
                {
                    _model.Alignment = value;
                    RaisePropertyChanged(() => Alignment);
                }
            }
        }

        public bool IsWidthFlexible
        {
            get { return _model.IsWidthFlexible; }
            set
            {
                if (_model.IsWidthFlexible != value)
                {
                    _model.IsWidthFlexible = value;
                    RaisePropertyChanged(() => IsWidthFlexible);
                    // IsWidthEditingEnabled reads this flag, so it is raised along with
                    // IsTableWidth100.
                    RaisePropertyChanged(() => IsTableWidth100);
                    RaisePropertyChanged(() => IsWidthEditingEnabled);
                }
            }
        }

        public string Alias
        {
            get { return _model.Alias; }
            set
            {
                // The model is written before the blank check. A blank column therefore keeps the
                // alias without notifying, while other columns also copy it into the header cell
                // text.
                _model.Alias = value;
                if (IsBlank)
                    return;
                DynamicCellHeader.Value = _model.Alias;
                RaisePropertyChanged(() => Alias);
            }
        }

        [XmlIgnore]
        public bool IsCustomWidthEnabled
        {
            get{ return _isCustomWidthEnabled; }
            set
            {
                _isCustomWidthEnabled = value;
                RaisePropertyChanged(() => IsWidthEditingEnabled);
                RaisePropertyChanged(() => IsCustomWidthEnabled);
            }
        }

        [XmlIgnore]
        public ObjectDataProvider ColumnFormatObjectDataProvider
        {
            get { return _columnFormatObjectDataProvider; }
            set
            {
                _columnFormatObjectDataProvider = value;
                RaisePropertyChanged(() => ColumnFormatObjectDataProvider);
            }
        }

        public DynamicColumnFormatViewModel Format
        {
            get { return _format; }
            set
            {
                // Compares by reference, not by the overridden Equals. So a new wrapper with the
                // same format string still replaces the current one and updates the model.
                if (value != _format)
                {
                    _format = value;
                    if (_format != null)
                    {
                        _model.Format = _format.Model;
                    }
                    else
                    {
                        _model.Format = null;
                    }
                    RaisePropertyChanged(() => Format);
                }
            }
        }

        public string Expression
        {
            get { return _model.Expression; }
            set
            {
                if (value != _model.Expression)
                {
                    _model.Expression = value;

                    RaisePropertyChanged(() => Expression);
                    // IsColumnSelected and IsWidthEditingEnabled are computed from Expression, so
                    // their bindings are refreshed too.
                    RaisePropertyChanged(() => IsColumnSelected);
                    RaisePropertyChanged(() => IsWidthEditingEnabled);
                }
            }
        }

        public AttributeType AttributeType
        {
            get { return _model.AttributeType; }
            set
            {
                // Written without an equality check and without raising AttributeType itself.
                // Alignment and ColumnType are then derived from the new type.
                _model.AttributeType = value;
                this.SetDefaultAlignmnetBasedOnType();
                ColumnType = DataTypeManager.Instance.GetGeneralType(_model.AttributeType);
            }
        }

        [XmlIgnore]    
        public Type ColumnType
        {
            get { return _columnType; }
            set
            {
                if (value != _columnType)
                {
                    _columnType = value;
                    RaisePropertyChanged(() => ColumnType);
                }
                // Runs outside the change check, so assigning the same type still refreshes the
                // format provider.
                UpdateColumnFormatObjectDataProvider();
            }
        }
        
        [XmlIgnore]
        public DynamicTableViewModel Parent { get { return _parent; } set { _parent = value; } }

        public DynamicCellViewModel DynamicCellHeader { get { return _dynamicCellHeader; } set { _dynamicCellHeader = value; } }

        public DynamicCellViewModel DynamicCellData { get { return _dynamicCellData; } set { _dynamicCellData = value; } }

        public Guid ColumnID { get { return _model.ColumnID; } }

        public string DbColumnName { get { return _model.DbColumnName; } }

        public int Index
        {
            get { return _model.Index; }
            set
            {
                if (value != _model.Index)
                {
                    _model.Index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        /// <summary>
        /// Width property of a column represent a width in percents or 
        /// a width in pixels.
        /// If Width == -1 then the column is flexible, i.e column width has no static
        /// value.
        /// </summary>
        public double Width
        {
            get 
            {
                return _model.Width; 
            }
            set
            {
                if (value != _model.Width)
                {
                    _model.Width = value;
                    // Each width change is reported to the parent table; the report is skipped
                    // when no parent is set.
                    if (Parent != null)
                    {
                        Parent.UpdateWidth();
                    }
                    RaisePropertyChanged(() => Width);
                }
            }
        }

        #endregion

        /// <summary>
        /// NOTE: This method is needed because MaskedText is not directly binded 
        /// to Column Width property and we need to update it after loading teh width From File
        /// or when a new column has been added, this method updates the MaskedWidth
        /// from Width property.
        /// </summary>
        public void CorrectMaskedWidth(bool isTableWidth100)
        {
            // Fixed mode handles the mask as follows. An empty mask becomes Width 100 shown as
            // "100". "30%" becomes Width 30 shown as "30", and a lone "%" becomes 100. A mask that
            // is already digits is kept. _maskedWidth is written directly so UpdateWidthInfo does
            // not reparse it.
            if (!isTableWidth100)
            {
                this.IsWidthFlexible = false;
                if (string.IsNullOrEmpty(MaskedWidth))
                {
                    this.Width = 100;
                    this._maskedWidth = this.Width.ToString();
                    RaisePropertyChanged(() => MaskedWidth);
                }
                else if (MaskedWidth.EndsWith("%"))
                {
                    if (MaskedWidth.Length > 1)
                    {
                        this.Width = Convert.ToDouble(MaskedWidth.Remove(MaskedWidth.Length - 1));
                    }
                    else
                    {
                        this.Width = 100;
                    }
                    this._maskedWidth = this.Width.ToString();
                    RaisePropertyChanged(() => MaskedWidth);
                }
            }
            else
            {
                // Percent mode resets the column to flexible, with Width -1 and mask "%",
                // discarding any width it held before.
                this.Width = -1;
                this._maskedWidth = "%";
                this.IsWidthFlexible = true;
                RaisePropertyChanged(() => MaskedWidth);
            }
        }


        public static bool IsWidthFormatValid(bool isTableWidth100, string value)
        {
            // Example: "50%" is valid only when isTableWidth100 is true, while "50" is valid in
            // both modes. A null value makes Regex.IsMatch throw.
            return
                isTableWidth100 ? _columnWidth100RegxExpr.IsMatch(value) : _columnWidthFixedRegxExpr.IsMatch(value);
        }

        public void RollbackChanges(DynamicColumn from)
        {
            // The model is swapped first so the getters used below read restored values. The
            // header and data cells take the matching cells of the restored model.
            _model = from;
            DynamicCellHeader.RollbackChanges(from.DynamicCellHeader);
            DynamicCellData.RollbackChanges(from.DynamicCellData);
            if (_model.Format != null && _model.Format.Format != null)
            {
                // A stored format string is resolved through
                // DynamicColumnFormatProvider.FindFormat using column type, attribute type and
                // format. The result passes through the Format setter, which writes its model back
                // into the restored DynamicColumn.
                Format = DynamicColumnFormatProvider.FindFormat(_model.ColumnType, _model.AttributeType, _model.Format.Format);
            }
            else
            {
                // Without a stored format, the backing field is cleared directly, leaving the
                // restored model's Format as it was.
                _format = null;
                RaisePropertyChanged(() => Format);
            }
            // The model was swapped without going through the setters, so bindings are refreshed
            // by hand. MaskedWidth is rebuilt from the restored Width without parsing it back.
            _maskedWidth = IsWidthFlexible ? (Width > -1 ? string.Format("{0}%", Width) : "%") : Width.ToString();
            RaisePropertyChanged(() => MaskedWidth);
            RaisePropertyChanged(() => IsWidthFlexible);
            RaisePropertyChanged(() => IsWidthEditingEnabled);
            RaisePropertyChanged(() => Alignment);
            RaisePropertyChanged(() => Alias);
            RaisePropertyChanged(() => Expression);
            RaisePropertyChanged(() => AttributeType);
            RaisePropertyChanged(() => Index);
            RaisePropertyChanged(() => Width);
        }

        public override string ToString()
        {
            // Alias serves as the display text. It can be null for a column whose alias was never
            // set.
            return Alias;
        }
    }
}
