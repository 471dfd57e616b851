using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ContentWidgetDocumentTemplateRecord : ContentWidgetBaseRecord
    {
        /// <summary>The template's properties (rows of PDRContentWidgetClassEmailProperty).</summary>
        public EmailPropertyFragment[] Properties => FragmentsOf<EmailPropertyFragment>();
    }

    /// <summary>Row of class PDRContentWidgetClassEmailProperty: a named, typed property of a document template.</summary>
    public class EmailPropertyFragment : PandoraFragment
    {
        public EmailPropertyFragment() : base("PDRContentWidgetClassEmailProperty")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        /// <summary>A ContentWidgetEmailPropertyType value.</summary>
        public int Type
        {
            get => Get<int>("Type");
            set => Set("Type", value);
        }

        public bool IsDeleted => RowState == System.Data.DataRowState.Deleted;
    }
}
