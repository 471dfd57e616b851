/*
 * Builds one level of a schema-driven hierarchy on demand. When the base class expands a node,
 * LoadChildren asks BuildDynamicStructureTree for rows whose parent expression matches this node's
 * ID. It then wraps each row as a child that shares the same descriptor, parent expression and
 * extra filter. BuildDynamicStructureTree first validates the parent expression through the
 * metadata service, uses the first returned column to add a child-count subquery, and then queries
 * the data service. A failed validation or query marks the node as a leaf and gives no children.
 */
#region using

using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.Services;
using System.Linq;

#endregion

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
	public class StaticTreeViewItemViewModel : TreeViewItemViewModel, IStaticTreeViewItemViewModel
	{
        private SchemaObjectDescriptor _descriptor;
        private string _additionalFilter;
        private string _filterId;
        private string _parentExpression;
	    private string _name;
	    private bool _isLeafItem;
	    /// <summary>
	    /// Set on this node by BuildDynamicStructureTree and read by LoadChildren to learn whether
	    /// each row carries a ChildNodeLength column.
	    /// </summary>
	    private bool _hasChildNodeLength;

	    public StaticTreeViewItemViewModel(SchemaObjectDescriptor descriptor, string name, string filterId, string parentExpression, string additionalFilter, TreeViewItemViewModel parent, bool lazyLoadChildren)
			: base(parent, lazyLoadChildren)
		{
            Descriptor = descriptor;
		    Name = name;
            FilterId = filterId;
            ParentExpression = parentExpression;
		    AdditionalFilter = additionalFilter;

		}

		public string Id
		{
			get
			{
			    return FilterId;
			}
			set
			{
			    FilterId = value;
			}
		}

		/// <summary>
		/// Resolves through Title and GetNodeTitle to ToString, which here returns Name.
		/// </summary>
		public string DisplayString
		{
			get
			{
			    return Title;
			}
		}

		/// <summary>
		/// Any IStaticTreeViewItemViewModel with the same Id is equal, whatever its concrete type;
		/// GetHashCode uses the same Id so equal nodes hash alike.
		/// </summary>
		public override bool Equals(object o)
		{
			var e = o as IStaticTreeViewItemViewModel;
			return e != null && Id == e.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}

		protected override void LoadChildren()
		{
		    // Fetches rows whose parent expression equals this node's ID; a null result leaves
		    // Children empty, since IsExpanded removes the placeholder before calling here.
		    var result = BuildDynamicStructureTree(Descriptor, FilterId, ParentExpression, AdditionalFilter);

		    if (result != null)
		    {
			    // Children reuse this node's parent expression and filter. A child gets an
			    // expander when its ChildNodeLength count is nonzero, or when no count was read.
			    Children.AddRange(from childRow in result.OrderBy(childRow => System.Convert.ToString(childRow.Row["DisplayExpression"]) ?? string.Empty)
                                  select new StaticTreeViewItemViewModel(Descriptor, childRow.Row["DisplayExpression"] == System.DBNull.Value ? string.Empty : childRow.Row["DisplayExpression"].ToString(), childRow.Row["ID"].ToString(), ParentExpression, AdditionalFilter, this, !_hasChildNodeLength || (int)childRow.Row["ChildNodeLength"] != 0));
		    }
		}

        /// <summary>
        /// Wraps the expression as a select column named TestColumn so the metadata service can
        /// check it against the descriptor's schema object.
        /// </summary>
        private ServiceResult<Valnonex.Contracts.Platform.Schema.DataContracts.SchemaValidationResult> ValidateExpression(SchemaObjectDescriptor descriptor, string expression)
        {
            return SchemaMetadataClient.ValidateColumn(descriptor, string.Format("{0} as TestColumn", expression));
        }

        /// <summary>
        /// False until BuildDynamicStructureTree fails validation or the query; the base
        /// constructor reads this before either can happen.
        /// </summary>
        protected override bool IsLeafItem => _isLeafItem;

	    protected SchemaObjectDescriptor Descriptor
	    {
	        get { return _descriptor; }
	        set { _descriptor = value; }
	    }

        protected string AdditionalFilter
        {
	        get { return _additionalFilter; }
	        set { _additionalFilter = value; }
        }

        protected string FilterId
        {
            get { return _filterId; }
            set { _filterId = value; }
        }

        protected string ParentExpression
        {
            get { return _parentExpression; }
            set { _parentExpression = value; }
        }

	    protected Valnonex.Contracts.Platform.Data.JsonDataRow[] BuildDynamicStructureTree(SchemaObjectDescriptor descriptor, string filterId, string parentExpression, string additionalFilter)
        {
			// An empty filterId selects top-level rows whose parent is null; otherwise single
			// quotes are doubled, so filterId a'b with parent expression ParentId gives ParentId =
			// 'a''b'.
			var filtering = string.IsNullOrEmpty(filterId) ? $"{parentExpression} is null" : $"{parentExpression} = '{filterId.Replace("'", "''")}'";

			if (!string.IsNullOrEmpty(additionalFilter))
			{
				filtering = $"({filtering}) and ({additionalFilter})";
			}

			string fields;
			var childColumnName = string.Empty;

            var result = ValidateExpression(descriptor, parentExpression);

            if (!result.IsValid)
            {
                _isLeafItem = true;
                return null;
            }

            // Only the first validated column is used; its attribute name is what the subquery
            // compares child rows against.
            if (result.Result.Columns.Length > 0)
				childColumnName = result.Result.Columns[0].AttributeName;

			_hasChildNodeLength = !string.IsNullOrEmpty(childColumnName);

			if (!string.IsNullOrEmpty(childColumnName))
			{
				// ChildNodeLength counts rows of the same schema object whose parent expression
				// equals this row's childColumnName value.
				fields = $"{parentExpression} AS ParentNode, SubQuery({descriptor.SchemaObjectName} as dd, Count(dd.*), base.[{childColumnName}] = dd.{parentExpression} ) as ChildNodeLength";
			}
			else
			{
				fields = $"{parentExpression} AS ParentNode";
			}

            // Fetches at most 999 rows from the start; LoadChildren sorts them again, ascending by
            // DisplayExpression.
            var serviceResult = DataServiceClient.GetFragmentList(descriptor.SchemaObjectName, filtering, fields, start: 0, count: 999, orderBy: "DisplayExpression,DESC");

            if (!serviceResult.IsValid)
            {
                _isLeafItem = true;
                return null;
            }

            return serviceResult.Result;
		}

	    public override string Icon
	    {
	        get
	        {
	            return ImageSelector.StaticIcon;
	        }
	    }

	    protected string Name
	    {
	        get { return _name; }
	        set { _name = value; }
	    }

        public override string ToString()
        {
            return Name;
        }
	}
}
