/*
 * Gives typed access to a stored template view: the record exposes the object's single
 * PDRContentWidgetTemplateViewClassBase fragment, and each property of that fragment reads or
 * writes one column through the inherited Get and Set, which go through the adapter unless a row
 * was bound to the fragment.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetTemplateViewRecord : PandoraRecord
    {
        /// <summary>
        /// Null when the record has no adapter, so callers must check it before reading Template,
        /// Title and the rest.
        /// </summary>
        public ContentWidgetTemplateViewFragment View => Adapter?.GetFragment<ContentWidgetTemplateViewFragment>();
    }

    /// <summary>Row of class PDRContentWidgetTemplateViewClassBase.</summary>
    public class ContentWidgetTemplateViewFragment : PandoraFragment
    {
        public ContentWidgetTemplateViewFragment() : base("PDRContentWidgetTemplateViewClassBase")
        {
        }

        /// <summary>
        /// Nullable, so where Get falls back to default(T) a view with no template reads as null
        /// rather than Guid.Empty.
        /// </summary>
        public Guid? Template
        {
            get => Get<Guid?>("Template");
            set => Set("Template", value);
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        public int Type
        {
            get => Get<int>("Type");
            set => Set("Type", value);
        }

        public string Content
        {
            get => Get<string>("Content");
            set => Set("Content", value);
        }
    }
}
