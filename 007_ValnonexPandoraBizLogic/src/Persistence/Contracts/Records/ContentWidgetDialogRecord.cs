/*
 * Maps a dialog content widget: ContentWidgetDialogRecord adds nothing of its own and takes its
 * fragments from ContentWidgetDialogBaseRecord, while ContentWidgetDialogFragment exposes five
 * columns of a PDRContentWidgetClassDialog row, each read and written by name through the base Get
 * and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetDialogRecord : ContentWidgetDialogBaseRecord
    {
    }

    /// <summary>Row of class PDRContentWidgetClassDialog.</summary>
    public class ContentWidgetDialogFragment : PandoraFragment
    {
        public ContentWidgetDialogFragment() : base("PDRContentWidgetClassDialog")
        {
        }

        public string Entity
        {
            get => Get<string>("Entity");
            set => Set("Entity", value);
        }

        public string VisibilityCondition
        {
            get => Get<string>("VisibilityCondition");
            set => Set("VisibilityCondition", value);
        }

        /// <summary>
        /// Priority and Service are nullable, so null can be stored; Purpose is a plain int.
        /// </summary>
        public int? Priority
        {
            get => Get<int?>("Priority");
            set => Set("Priority", value);
        }

        public Guid? Service
        {
            get => Get<Guid?>("Service");
            set => Set("Service", value);
        }

        public int Purpose
        {
            get => Get<int>("Purpose");
            set => Set("Purpose", value);
        }
    }
}
