/*
 * A three-part version number with major, minor and build parts.
 */
namespace Valnonex.Pandora.Contracts
{
	public class VersionInfo
	{
		public int Major { get; set; }

		public int Minor { get; set; }

		public int Build { get; set; }
	}
}
