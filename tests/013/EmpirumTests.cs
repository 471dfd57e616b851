/*
 * Runs one round trip through the server endpoint: it checks reachability, creates a group object,
 * finds it again by type and name, and deletes it by id.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Persistence.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.Empirum;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Contracts.Models.Empirum;
using Xunit;

namespace Valnonex.Tests.Part013
{
    public class EmpirumTests : Part013Fixture
    {

        [Fact]
        public void Endpoint_IsReachableAndCreatesObjects()
        {
            var endpoint = new EmpirumEndpointService();
            Assert.True(endpoint.IsReachable);
            var created = endpoint.CreateObject(new CoreObject { ObjectType = "Group", Name = "X", ParentObjectId = "P", CustomProps = new Dictionary<string, string>() });
            Assert.Equal(ResponseStatusCode.Success, created.StatusCode);
            var found = endpoint.GetObject(new[] { new CoreObjectFilter { ObjectType = "Group", Name = "X" } });
            // The id returned by the create call must equal the id found through the type and name
            // filter.
            Assert.Equal(created.ResponseObjects.Single().ObjectId, found.ResponseObjects.Single().FilteredObjects.Single().ObjectId);
            Assert.Equal(ResponseStatusCode.Success, endpoint.DeleteObject(created.ResponseObjects.Single().ObjectId, EmpirumObjectType.GROUP).StatusCode);
            // The server table is empty afterwards, because the fixture cleared it and the deleted
            // group was its only object.
            Assert.Empty(Server.Objects);
        }
    }
}
