// Stand-in for the application platform: marks where a constructor argument of a work-process component comes from.
using System;

namespace Valnonex.WorkProcess.Core
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class ArgumentAttribute : Attribute
    {
        public ArgumentAttribute(Source source)
        {
            Source = source;
        }

        public Source Source { get; }
    }
}
