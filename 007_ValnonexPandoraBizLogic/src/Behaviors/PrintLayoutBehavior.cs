/*
 * Rejects a print layout whose applied template lacks the @BODY@ placeholder, then hands the save
 * to the solution builder base behavior.
 */
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using System;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
    public class PrintLayoutBehavior : CommonSolutionBuilderBehavior<PrintLayoutRecord>
    {
        private const string PlaceHolderBody = "@BODY@";
        public PrintLayoutBehavior(IDependencyResolver resolver) : base(resolver)
        { }

        public override void OnSaving(PrintLayoutRecord dbRecord, BehaviorActionContext context)
        {
            // This runs only when ApplyTemplate is set. A null or empty template fails, and any
            // other template passes if it has the placeholder in any letter case, so
            // "<div>@body@</div>" is accepted.
            if (dbRecord.Layout.ApplyTemplate && (string.IsNullOrEmpty(dbRecord.Layout.Template) ||
                    !CaseInsensitiveContains(dbRecord.Layout.Template, PlaceHolderBody, StringComparison.CurrentCultureIgnoreCase)))
            {
                throw new Common.PandoraException(true, "InvalidPrintLayoutTemplate", $"Template must have a placeholder '{PlaceHolderBody}'");
            }
            // The throw above stops the save, so the base logic runs only for valid layouts.
            base.OnSaving(dbRecord, context);
        }

        public static bool CaseInsensitiveContains(string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase) =>
            text.IndexOf(value, stringComparison) >= 0;
    }
}
