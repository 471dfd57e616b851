/*
 * Reads the service availability centre for the seeded user. Its single service, Mail, is
 * degraded, so AllServicesOperational is false, and subscribing marks the service as subscribed
 * for that user.
 */
using System;
using System.Linq;
using Valnonex.ServiceManager.Contracts.DataContracts;
using Valnonex.ServiceManager.Contracts.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>The service availability centre (health of the services shown there, subscriptions).</summary>
    public class ServiceHealthTests : Part010Fixture
    {
        [Fact]
        public void ADegradedServiceMeansNotAllOperational()
        {
            var health = Service<IServiceHealthService>().GetServiceHealth(User);

            var mail = health.ServiceHealthInfos.Single();
            Assert.Equal("Mail", mail.Name);
            Assert.Equal(ServiceHealthStatus.Degraded, mail.Status);
            Assert.False(mail.Subscribed);
            Assert.False(health.AllServicesOperational);
        }

        [Fact]
        public void ASubscriptionBelongsToTheUser()
        {
            var service = Service<IServiceHealthService>();
            // The ID is taken from the health list itself, so Subscribe gets the key the service
            // reported.
            var mail = service.GetServiceHealth(User).ServiceHealthInfos.Single().ID;

            service.Subscribe(mail, User);

            // The health is read again after subscribing, and Subscribed is now true for the same
            // user.
            Assert.True(service.GetServiceHealth(User).ServiceHealthInfos.Single().Subscribed);
        }
    }
}
