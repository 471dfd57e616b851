/*
 * Formats its message with the missing dependencies one per line after a leading line break;
 * string.Join throws when MissingDependencies is null.
 */
using System;
using System.Collections;
using System.Resources;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentValidationException : ComponentException
    {
        public string[] MissingDependencies { get; set; }
        protected override IEnumerable GetMessageFormatParams()
        {
            return new[] { Environment.NewLine + string.Join(Environment.NewLine, MissingDependencies) };
        }
    }
}
