/*
 * Flags which caches to reset, each off by default, plus an array of widget ids left null unless
 * assigned; a new instance requests no reset until a flag is set.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
	public class CacheResetInfo
	{
		public bool ResetNavigationCache { get; set; } = false;

		public bool ResetActionCache { get; set; } = false;

		public bool ResetEnumCache { get; set; } = false;

		public bool ResetWidgetsCache { get; set; } = false;

		public bool ResetWidgetInstancesCache { get; set; } = false;

		public bool ResetApplicationCache { get; set; } = false;

		public bool ResetControlDescriptorsCache { get; set; } = false;

		public bool ResetVirtualRoutesCache { get; set; } = false;

		public Guid[] WidgetIds { get; set; }
	}
}
