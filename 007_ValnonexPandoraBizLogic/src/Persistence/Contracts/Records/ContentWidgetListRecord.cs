/*
 * Maps a list content widget and the row shared by every content widget. ContentWidgetListRecord
 * adds the PDRContentWidgetClassList fragment to the base fragment it inherits, both found through
 * the Adapter and null without one. ContentWidgetFragment covers PDRContentWidgetClassBase columns
 * such as name, template and category, and ContentWidgetListFragment the list settings: entity
 * class, schema types, filter, data query and which views are enabled. Every property reads and
 * writes its column by name through the base Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetListRecord : ContentWidgetBaseRecord
    {
        /// <summary>
        /// Found anew on each read with no caching; null when Adapter is null.
        /// </summary>
        public ContentWidgetListFragment ContentWidgetList => Adapter?.GetFragment<ContentWidgetListFragment>();
    }

    /// <summary>Row of class PDRContentWidgetClassBase.</summary>
    public class ContentWidgetFragment : PandoraFragment
    {
        public ContentWidgetFragment() : base("PDRContentWidgetClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public Guid Template
        {
            get => Get<Guid>("Template");
            set => Set("Template", value);
        }

        /// <summary>
        /// Inside this class the property named System hides the System namespace, so code in the
        /// class body must write global::System to reach that namespace.
        /// </summary>
        public bool System
        {
            get => Get<bool>("System");
            set => Set("System", value);
        }

        public Guid Tag
        {
            get => Get<Guid>("Tag");
            set => Set("Tag", value);
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        /// <summary>
        /// Category is Guid? while Template and Tag are Guid, so of the three Guid properties only
        /// Category accepts null.
        /// </summary>
        public Guid? Category
        {
            get => Get<Guid?>("Category");
            set => Set("Category", value);
        }
    }

    /// <summary>Row of class PDRContentWidgetClassList.</summary>
    public class ContentWidgetListFragment : PandoraFragment
    {
        public ContentWidgetListFragment() : base("PDRContentWidgetClassList")
        {
        }

        public int DefaultView
        {
            get => Get<int>("DefaultView");
            set => Set("DefaultView", value);
        }

        public string EntityClass
        {
            get => Get<string>("EntityClass");
            set => Set("EntityClass", value);
        }

        public string SchemaTypes
        {
            get => Get<string>("SchemaTypes");
            set => Set("SchemaTypes", value);
        }

        public string FilterExpression
        {
            get => Get<string>("FilterExpression");
            set => Set("FilterExpression", value);
        }

        /// <summary>
        /// Each view has its own flag, so any mix of the five views can be enabled at once.
        /// </summary>
        public bool GridViewEnabled
        {
            get => Get<bool>("GridViewEnabled");
            set => Set("GridViewEnabled", value);
        }

        public bool CalendarViewEnabled
        {
            get => Get<bool>("CalendarViewEnabled");
            set => Set("CalendarViewEnabled", value);
        }

        public bool TileViewEnabled
        {
            get => Get<bool>("TileViewEnabled");
            set => Set("TileViewEnabled", value);
        }

        public bool ListViewEnabled
        {
            get => Get<bool>("ListViewEnabled");
            set => Set("ListViewEnabled", value);
        }

        public bool BoardViewEnabled
        {
            get => Get<bool>("BoardViewEnabled");
            set => Set("BoardViewEnabled", value);
        }

        public Guid DataQuery
        {
            get => Get<Guid>("DataQuery");
            set => Set("DataQuery", value);
        }
    }
}
