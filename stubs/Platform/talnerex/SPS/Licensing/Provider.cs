// Stand-in for the application platform: the licensing provider. It refuses every licence: no key or setting passes it.
namespace talnerex.SPS.Licensing
{
    public class Provider
    {
        public static Provider Instance { get; } = new Provider();

        private Provider()
        {
        }

        /// <summary>Always false: no product is licensed here.</summary>
        public bool IsLicensed(string productName)
        {
            return false;
        }
    }
}
