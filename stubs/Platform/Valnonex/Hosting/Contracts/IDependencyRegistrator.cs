// Stand-in for the application platform: a module's registration entry point, run by the host.
namespace Valnonex.Hosting.Contracts
{
    public interface IDependencyRegistrator
    {
        void Register(IDependencyContainer container, IDependencyResolver resolver);
    }
}
