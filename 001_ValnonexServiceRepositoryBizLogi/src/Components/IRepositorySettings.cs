/*
 * Gives the assemblies folder, a listing of all assemblies and a file name's full path.
 */
using System.Collections.Generic;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public interface IRepositorySettings
	{
		string AssembliesFolder { get; }
        IEnumerable<string> GetAllAssemblies();
        string GetFullAssemblyPath(string fileName);
    }
}
