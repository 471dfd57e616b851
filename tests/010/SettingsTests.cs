using System;
using Valnonex.ServiceManager.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>Switching ticket and service request mode on turns its items on and the incident-only ones off.</summary>
    public class SettingsTests : Part010Fixture
    {
        [Fact]
        public void SetEnabledTicketAndServiceRequest()
        {
            Service<ServiceManagementSettingsService>().SetEnabledTicketAndServiceRequest(true);

            Assert.True(Convert.ToBoolean(Scalar("SELECT TicketAndServiceRequestEnabled FROM SPSGlobalConfigurationClassServiceDesk")));
            // incidents navigation on, the incident-only service request item off
            Assert.True(Convert.ToBoolean(Scalar("SELECT Enabled FROM PDRNavigationItemClassBase WHERE ID = '74822efc-47ff-e611-e282-7824af3d4067'")));
            Assert.False(Convert.ToBoolean(Scalar("SELECT Enabled FROM PDRNavigationItemClassBase WHERE ID = 'e61b9304-1ce1-e511-dd9b-74d02b9d869c'")));
            // ticket type pickups shown, the create dialog's purpose 2 (creation off)
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT SUM(Hidden) FROM SPSGlobalConfigurationPickupTicketType")));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT Purpose FROM PDRContentWidgetClassDialog WHERE ID = 'e2cd3177-e891-e511-6982-f079595b3ec7'")));
        }
    }
}
