/*
 * Abstract base shared by ContentWidgetDialog and ContentWidgetObjectDetails, adding entity,
 * service and dialog display options to the common widget fields; it sets no WidgetType, leaving
 * that to the subclasses.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public abstract class ContentWidgetDialogBase : ContentWidgetBase
    {
        public bool CanDelete { get; set; }

        public Guid Service { get; set; }

        public string Entity { get; set; }

        public bool ShowOwnership { get; set; }

        public bool ShowAsWizard { get; set; }

        public bool HideHeaderTitle { get; set; }

        public bool NotUseInCreateEditPurposes { get; set; }

        public string EntityDisplayName { get; set; }

        public bool MergeDisabled { get; set; }
	}
}
