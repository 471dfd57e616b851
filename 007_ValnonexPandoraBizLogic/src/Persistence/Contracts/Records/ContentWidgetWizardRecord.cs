/*
 * Adds the PDRContentWidgetClassWizard fragment of a content widget to what
 * ContentWidgetBaseRecord already exposes; each of the fragment's properties maps one-to-one onto
 * a column and is read and written through the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetWizardRecord : ContentWidgetBaseRecord
    {
        public ContentWidgetWizardFragment ContentWidgetWizard => Adapter?.GetFragment<ContentWidgetWizardFragment>();
    }

    /// <summary>Row of class PDRContentWidgetClassWizard.</summary>
    public class ContentWidgetWizardFragment : PandoraFragment
    {
        public ContentWidgetWizardFragment() : base("PDRContentWidgetClassWizard")
        {
        }

        public string DataDefinition
        {
            get => Get<string>("DataDefinition");
            set => Set("DataDefinition", value);
        }

        /// <summary>
        /// Not nullable, so where Get falls back to default(T) this reads as Guid.Empty rather than
        /// null; the same holds for Workflow.
        /// </summary>
        public Guid ServiceOperation
        {
            get => Get<Guid>("ServiceOperation");
            set => Set("ServiceOperation", value);
        }

        public Guid Workflow
        {
            get => Get<Guid>("Workflow");
            set => Set("Workflow", value);
        }
    }
}
