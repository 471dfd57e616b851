/*
 * Describes a change to a data definition: the constructor tags the artifact type, Identifier
 * falls back to the base identifier only when ObjectId is null, and GetJsonData serializes updates
 * as an array of each sub-change's JSON data.
 */
using System;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject
{
	public class ConfigurationProjectDdChange : ConfigurationProjectChangeBase
	{
		public ConfigurationProjectDdChange() : this(Guid.Empty)
		{ }

		public ConfigurationProjectDdChange(Guid id) : base(id)
		{
			ArtifactType = ConfigurationProjectChangeArtifactType.DataDefinition;
		}

		public override string Identifier => ObjectId?.ToString() ?? base.Identifier;

		public override object GetJsonData
		{
			get
			{
				// Create and Delete carry no payload and yield null; any other operation value
				// throws ArgumentOutOfRangeException.
				return Operation switch
				{
					ConfigurationProjectChangeOperation.Update => SubChange.Select(c => c.GetJsonData).ToArray(),
					ConfigurationProjectChangeOperation.Create => null,
					ConfigurationProjectChangeOperation.Delete => null,
					_ => throw new ArgumentOutOfRangeException()
				};
			}
		}
	}
}
