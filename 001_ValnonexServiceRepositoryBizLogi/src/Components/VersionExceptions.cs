/*
 * Version-level component exceptions differ only in the arguments they supply to the message
 * format: version id, version text, component name or id, and state.
 */
using System;
using System.Collections;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public class VersionException : ComponentException
	{
		public VersionException()
		{
		}

		public VersionException(string message) : base(message)
		{
		}

		#region Mebers

		public Guid VersionId { get; set; }

		public string Version { get; set; }

		#endregion

		#region Overrides

		/// <summary>
		/// Argument order is version id then component, so format slot 0 takes the version id.
		/// </summary>
		protected override IEnumerable GetMessageFormatParams()
		{
			return new[]
			       	{
			       		this.VersionId.ToString(),
			       		this.ComponentName ?? this.ComponentId.ToString(),
			       	};
		}

		#endregion
	}


	public class VersionInInvalidStateException : VersionException
	{
		public ComponentVersionState CurrentState { get; set; }

		/// <summary>
		/// Puts the component first, prefers the version text over its id, then adds the state
		/// name, so its slots differ from the base class.
		/// </summary>
		protected override IEnumerable GetMessageFormatParams()
		{
			return new[]
				{
					this.ComponentName ?? this.ComponentId.ToString(),
					this.Version ?? this.VersionId.ToString(),
					this.CurrentState.ToString()
				};
		}
	}


	public class VersionNotFoundException : VersionException
	{
		protected override IEnumerable GetMessageFormatParams()
		{
			return new[]
				{
					this.VersionId.ToString(),
					this.ComponentName ?? this.ComponentId.ToString()
				};
		}
	}
}
