// Stand-in for the application platform: hands out the workers of the server's engines.
using System;
using talnerex.SPS.Contracts.ComplianceRules;
using Valnonex.Hosting.Contracts;

namespace talnerex.SPS.Engines
{
    public static class EngineProxy
    {
        /// <summary>The compliance rule engine of this process.</summary>
        public static ComplianceRuleEngine ComplianceRules { get; } = new ComplianceRuleEngine();

        /// <summary>The worker for a service contract: registered in the container, else the engine stand-in, else null.</summary>
        public static object GetWorker(Type contract)
        {
            var resolver = ContainerFactory.Resolver;
            if (resolver != null && resolver.IsRegistered(contract)) return resolver.Get(contract);
            if (contract == typeof(IComplianceRuleEventService)) return ComplianceRules;
            return null;
        }
    }
}
