// Stand-in for the application platform: what the service host needs of a hosted component.
using System;

namespace Valnonex.ServiceModel.Hosting
{
    public interface IXamlComponentHostingAttributes
    {
        Guid Id { get; }
        string Name { get; }
    }
}
