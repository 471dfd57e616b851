// Stand-in for the application platform: the process-wide container the host builds.
namespace Valnonex.Hosting.Contracts
{
    public static class ContainerFactory
    {
        public static IDependencyResolver Resolver { get; set; }

        public static IDependencyContainer Container { get; set; }
    }
}
