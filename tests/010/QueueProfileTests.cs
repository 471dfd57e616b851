using System;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Xunit;

namespace Valnonex.Tests.Part010
{
    /// <summary>A queue profile is created with its managers and agent role, whose permissions the security script grants.</summary>
    public class QueueProfileTests : Part010Fixture
    {
        private static readonly Guid AgentRole = new Guid("10000000-0000-4000-8f40-000000000071");

        [Fact]
        public void CreateEqmProfileKeepsTheQueueAndGrantsTheAgentRole()
        {
            Service<IQueueManagementService>().CreateEqmProfile(new QueueProfile
            {
                Name = "Third level", OU = new Guid("10000000-0000-4000-8f32-000000000021"), ManagedBy = new[] { User }, Role = AgentRole
            });

            const string queue = "(SELECT ID FROM ITSMEQMClassBase WHERE Name = 'Third level')";
            Assert.Equal(1L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM ITSMEQMType WHERE ID = (SELECT [Expression-ObjectID] FROM ITSMEQMClassBase WHERE Name = 'Third level')")));
            Assert.Equal(User.ToString(), Convert.ToString(Scalar($"SELECT ManageQueue FROM [SchemaRelation-ITSMEQMClassBase2SPSUserClassBase0] WHERE ManagedBy = {queue}")), true);
            Assert.Equal(AgentRole.ToString(), Convert.ToString(Scalar($"SELECT Target FROM ITSMEQMClassBase_Role WHERE Role = {queue}")), true);
            // the agent role's object gets the rights on the queue types (8 types) and the audiences of the queue application
            Assert.Equal(8L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM usp_PLSC_UpdatePermissions WHERE RoleObjectId = '10000000-0000-4000-8e40-000000000071'")));
            Assert.Equal(70L, Convert.ToInt64(Scalar($"SELECT COUNT(*) FROM usp_AddAudiencePermissions WHERE roleId = '{AgentRole}'")));
        }
    }
}
