using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel
{
    /// <summary>
    /// Edits one dynamic table. The column view models and the model's column list are kept in
    /// the same order, and each column's Index follows its position.
    /// </summary>
    public class DynamicTableViewModel : ViewModelBase, ICloneable
    {
        private readonly DynamicTable _model;
        private DynamicColumnViewModel _selectedCurrentColumn;

        public DynamicTableViewModel()
            : this(new DynamicTable())
        {
        }

        public DynamicTableViewModel(DynamicTable model)
        {
            _model = model;
            DynamicColumns = new ObservableCollection<DynamicColumnViewModel>(_model.DynamicColumns.OrderBy(c => c.Index).Select(c => new DynamicColumnViewModel(this, c)));
            DynamicColumns.CollectionChanged += OnDynamicColumnsChanged;
        }

        public DynamicTable Model => _model;

        public Guid ID => _model.ID;

        public ObservableCollection<DynamicColumnViewModel> DynamicColumns { get; }

        public DynamicColumnViewModel SelectedCurrentColumn
        {
            get => _selectedCurrentColumn;
            set
            {
                _selectedCurrentColumn = value;
                RaisePropertyChanged(() => SelectedCurrentColumn);
            }
        }

        public string ShemaObjectName
        {
            get => _model.ShemaObjectName;
            set => _model.ShemaObjectName = value;
        }

        public ObjectExpression ObjectWhereExpression
        {
            get => _model.ObjectWhereExpression;
            set => _model.ObjectWhereExpression = value;
        }

        public bool IsWidth100
        {
            get => _model.IsWidth100;
            set
            {
                _model.IsWidth100 = value;
                RaisePropertyChanged(() => IsWidth100);
            }
        }

        public double Width
        {
            get => _model.Width;
            set
            {
                _model.Width = value;
                RaisePropertyChanged(() => Width);
            }
        }

        public double BorderThikness => _model.BorderThikness;

        public Color BorderColor => _model.BorderColor;

        public double RowHeaderHeight
        {
            get => _model.RowHeaderHeight;
            set => _model.RowHeaderHeight = value;
        }

        public double RowDataHeight
        {
            get => _model.RowDataHeight;
            set => _model.RowDataHeight = value;
        }

        public void AddDynamicColumn(DynamicColumnViewModel column)
        {
            column.Parent = this;
            DynamicColumns.Add(column);
        }

        public void ClearDynamicColumns()
        {
            DynamicColumns.Clear();
        }

        /// <summary>
        /// Renumbers the columns from their order; with correctWidths the masked widths are
        /// also brought in line with the table's width mode.
        /// </summary>
        public void UpdateColumnIndexes(bool correctWidths = false)
        {
            for (int i = 0; i < DynamicColumns.Count; i++)
            {
                DynamicColumns[i].Index = i;
                if (correctWidths)
                    DynamicColumns[i].CorrectMaskedWidth(IsWidth100);
            }
            SyncModelColumns();
        }

        /// <summary>
        /// A fixed-width table is as wide as its columns together; a full-width one has no width
        /// of its own.
        /// </summary>
        public void UpdateWidth()
        {
            Width = IsWidth100 ? 0 : DynamicColumns.Where(c => c.Width > 0).Sum(c => c.Width);
        }

        /// <summary>
        /// Puts back the column state taken before a cancelled edit.
        /// </summary>
        public void RollbackColumnChanges(DynamicColumn oldColumn)
        {
            var column = DynamicColumns.FirstOrDefault(c => c.ColumnID == oldColumn.ColumnID);
            if (column == null)
                return;
            column.RollbackChanges(oldColumn);
            SyncModelColumns();
        }

        /// <summary>
        /// After loading, each column's width is shown in the editors' mask form: "%" for an
        /// automatic flexible width, "30%" for a percentage and "120" for a fixed width.
        /// </summary>
        public void UpdateAfterDesirialization()
        {
            foreach (var column in DynamicColumns)
            {
                column.MaskedWidth = !column.IsWidthFlexible
                    ? Convert.ToInt32(Math.Round(column.Width, 0)).ToString()
                    : column.Width == -1.0 ? "%" : string.Format("{0}%", Convert.ToInt32(Math.Round(column.Width, 0)));
            }
        }

        public object Clone()
        {
            return new DynamicTableViewModel(_model.Clone());
        }

        private void OnDynamicColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncModelColumns();
        }

        private void SyncModelColumns()
        {
            _model.DynamicColumns = DynamicColumns.Select(c => c.Model).ToList();
        }
    }
}
