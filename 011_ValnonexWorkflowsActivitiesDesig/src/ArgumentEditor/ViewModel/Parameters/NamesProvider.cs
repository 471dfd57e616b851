/*
 * A base for sources of parameter-name values, tied to the activity's workflow model item.
 */
using System.Collections.Generic;
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public abstract class NamesProvider
    {
        public abstract IList<string> Values { get; }

        public ModelItem ActivityModelItem { get; set; }
    }
}
