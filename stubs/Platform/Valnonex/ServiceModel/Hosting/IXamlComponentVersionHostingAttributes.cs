// Stand-in for the application platform: what the service host needs of one version of a hosted workflow.
using System;

namespace Valnonex.ServiceModel.Hosting
{
    public interface IXamlComponentVersionHostingAttributes
    {
        Version Version { get; }
        /// <summary>The version's XAML.</summary>
        string Content { get; }
        bool IsLatestVersion { get; }
    }
}
