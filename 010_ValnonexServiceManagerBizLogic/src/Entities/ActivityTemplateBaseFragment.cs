/*
 * Binds the template base table and exposes only Priority, an int read and written through the
 * DbFragment adapter under the key Priority.
 */
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class ActivityTemplateBaseFragment : DbFragment
    {
        public const string TableName = "SPSActivityTemplateClassBase";

        public ActivityTemplateBaseFragment()
            : base(TableName)
        { }

        public int Priority
        {
            get { return Adapter.GetValue<int>("Priority"); }
            set { Adapter.SetValue("Priority", value); }
        }
    }
}
