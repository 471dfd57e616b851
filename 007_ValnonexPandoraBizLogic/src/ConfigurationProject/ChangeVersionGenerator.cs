using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
	/// <summary>
	/// Class, which specifies the schema versions of the changes
	/// </summary>
	internal class ChangeVersionGenerator
	{
		/// <summary>
		/// Method that generates the version of the changes.
		/// </summary>
		public void GenerateVersion(IList<IConfigurationProjectChange> changes)
		{
			// Unnumbered changes get builds after the current maximum, 10 apart. With builds 30
			// and 50 and two unnumbered changes, the older gets 60 and the newer 70. If no change
			// has a build yet, numbering starts at 10.
			var baseVersion = changes.Max(g => g.SchemaScriptBuild).GetValueOrDefault() + 10;
			var sortChanges = changes
				.Where(c => c.SchemaScriptBuild is null or 0)
				.OrderBy(c => c.Date);

			// Only changes with a null or zero build are renumbered, in date order, so existing
			// builds are kept.
			foreach (var configurationProjectChange in sortChanges)
			{
				configurationProjectChange.SchemaScriptBuild = baseVersion;
				baseVersion += 10;
			}
		}
	}
}
