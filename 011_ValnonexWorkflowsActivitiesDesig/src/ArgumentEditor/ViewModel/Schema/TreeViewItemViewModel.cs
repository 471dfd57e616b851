/*
 * Base view model for lazily loaded tree nodes, with change notification for expansion, selection
 * and check state. A non-root node created with lazy loading holds a shared placeholder child so
 * the view shows an expander. Setting IsExpanded swaps the placeholder for real children through
 * the overridable LoadChildren and expands every ancestor. Titles come from GetNodeTitle, which
 * defaults to ToString and then GetExpressionPart.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
	public class TreeViewItemViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// One shared placeholder instance; HasDummyChild compares by reference, and its own
		/// Children stay null because it is built with the private constructor.
		/// </summary>
		private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();
		private readonly TreeViewItemViewModel _parent;
		private ObservableCollection<TreeViewItemViewModel> _children;
		private bool _isExpanded;
		private bool _isSelected;
		private bool _isChecked;

		public TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
			: this()
		{
			_parent = parent;
			_children = new ObservableCollection<TreeViewItemViewModel>();

			// IsLeafItem is virtual and runs before a derived constructor body, so an override
			// sees derived fields at their defaults. Root nodes never get a placeholder.
			if (lazyLoadChildren && parent != null && !IsLeafItem)
			{
				_children.Add(DummyChild);
			}
		}

		private TreeViewItemViewModel()
		{
			IsSelectionEnabled = true;
		}

		public ObservableCollection<TreeViewItemViewModel> Children
		{
			get
			{
				return _children;
			}
            protected set
            {
				_children = value;
            }
		}

		public bool HasDummyChild
		{
			get
			{
				return Children.Count == 1 && Children[0] == DummyChild;
			}
		}

		public virtual string Icon
		{
		    get
		    {
                return ImageSelector.DefaultIcon;
		    }
		}

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				if (value != _isExpanded)
				{
					_isExpanded = value;
					OnPropertyChanged("IsExpanded");
				}
				// Expanding recurses up the parent chain, so every ancestor is expanded too.
				if (_isExpanded && _parent != null)
				{
					_parent.IsExpanded = true;
				}
				// Runs on every assignment, false included, so the first set of either value loads
				// children once; later sets find no placeholder.
				if (HasDummyChild)
				{
					Children.Remove(DummyChild);
					LoadChildren();
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				if (value != _isSelected)
				{
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public bool IsSelectionEnabled
		{
			get; protected set;
		}

		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (value != _isChecked)
				{
					_isChecked = value;
					OnPropertyChanged("IsChecked");
				}
			}
		}
		protected virtual void LoadChildren()
		{
		}

		public TreeViewItemViewModel Parent
		{
			get
			{
				return _parent;
			}
		}

		public string Title
		{
			get
			{
				return GetNodeTitle();
			}
		}

        protected virtual bool IsLeafItem
		{
			get
			{
                return false;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public override string ToString()
		{
			return GetExpressionPart(false);
		}

		protected virtual string GetExpressionPart(bool useDbNotation)
		{
			return string.Empty;
		}

		protected virtual string GetNodeTitle()
		{
			return ToString();
		}
	}
}
