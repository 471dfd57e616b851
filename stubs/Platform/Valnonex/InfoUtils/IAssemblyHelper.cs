// Stand-in for the application platform: where the installation keeps its assemblies (folders relative to the installation root).
using System;
using System.Collections.Generic;

namespace Valnonex.InfoUtils
{
    public interface IAssemblyHelper
    {
        string BinDir { get; }

        string SvcDir { get; }

        string ServiceRepositoryDir { get; }

        /// <summary>The folder of an installed package.</summary>
        string PackageDir(Guid packageId);

        /// <summary>Per assembly folder (bin, svc\bin, ServiceRepository): the assemblies found there under the root, file name to full path.</summary>
        Dictionary<string, Dictionary<string, string>> ReadProductAssembliesList(string rootDir);
    }
}
