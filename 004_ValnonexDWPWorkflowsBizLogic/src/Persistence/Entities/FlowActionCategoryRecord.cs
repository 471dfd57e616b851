/*
 * Typed access to a component category row: the record exposes its main fragment, whose Name and
 * Description read and write adapter values stored under the property names.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.Persistence.Entities
{
    /// <summary>A component category object (type PLSLComponentCategoryType, key PLSLComponentCategoryClassBase).</summary>
    public class FlowActionCategoryRecord : DbRecord
    {
        public FlowActionCategoryFragment CategoryFragment => Adapter.GetFragment<FlowActionCategoryFragment>();
    }

    public class FlowActionCategoryFragment : DbFragment
    {
        /// <summary>
        /// The class name passed to the base ties this fragment to the category main class.
        /// </summary>
        public FlowActionCategoryFragment() : base("PLSLComponentCategoryClassBase")
        {
        }

        public string Name
        {
            get => Adapter.GetValue<string>(nameof(Name));
            set => Adapter.SetValue(nameof(Name), value);
        }

        public string Description
        {
            get => Adapter.GetValue<string>(nameof(Description));
            set => Adapter.SetValue(nameof(Description), value);
        }
    }
}
