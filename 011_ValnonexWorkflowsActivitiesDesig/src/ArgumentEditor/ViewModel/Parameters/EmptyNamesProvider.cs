/*
 * A names provider whose Values is always null, so it offers no name suggestions.
 */
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    public class EmptyNamesProvider : NamesProvider
    {
        public override IList<string> Values { get { return null; } }
    }
}
