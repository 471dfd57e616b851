/*
 * Tests the web-service catalogue manager, its route configurator and the repository security
 * against seeded services and a stub catalogue server. The constructor passes the catalogue
 * address as configuration and registers a development-mode user in the container, along with null
 * action and widget services. Each test then resolves the manager, routes and repositories from
 * that container. The tests build a service from a loaded controller type, synchronize a server's
 * services with the catalogue the stub serves, and read stored operation contracts. They also
 * generate request code examples, check publishing and audience rules, and save scripted
 * operations whose contracts and routes are derived when they are stored.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Audience;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Help;
using p007::Valnonex.Pandora.BizLogic.Audience;
using p007::Valnonex.Pandora.BizLogic.Behaviors;
using p007::Valnonex.Pandora.BizLogic.ChangeSession;
using p007::Valnonex.Pandora.BizLogic.Help;
using p007::Valnonex.Pandora.Persistence;
using p007::Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>A controller of this process the catalogue's explorer finds by its type name.</summary>
    public class SampleCatalogController
    {
        public string GetItem(int id) => id.ToString();

        /// <summary>
        /// The catalogue is expected to list Save, which takes a complex parameter, as a POST, and
        /// GetItem as a GET.
        /// </summary>
        public void Save(SampleCatalogItem item)
        {
        }
    }

    public class SampleCatalogItem
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The web-service catalogue on the seed's "-- 007 web services" rows: server Remote (catalogue served by the local
    /// replacement at 127.0.0.1:18917) with services Tickets (published; GetTicket open to all, AddTicket for Managers),
    /// Archive (not published; Purge) and Objects (GetObject of the data API).
    /// </summary>
    public class WebServiceTests : Part007Fixture
    {
        private const string CatalogUrl = "http://127.0.0.1:18917/api/meta/services";
        private static readonly Guid Tickets = Id("8f57", 0x201), Archive = Id("8f57", 0x202);
        private static readonly Guid GetTicket = Id("8f57", 0x301), AddTicket = Id("8f57", 0x302), Purge = Id("8f57", 0x303), GetObject = Id("8f57", 0x304);

        /// <summary>The module's registrator (run by the platform start) registers the catalogue, its repositories and behaviours.</summary>
        public WebServiceTests() : base(new Dictionary<string, string> { ["WebServiceCatalogUrl"] = CatalogUrl })
        {
            // Gives the catalogue code a current user profile in development mode.
            Container.RegisterInstance<IPandoraUserProfile>(new User { UserId = U1, IsDevelopmentMode = true });
            // the action and widget services serve only calls made in an action's context (the mx-action header), which these tests make none of
            Container.RegisterSingletonType<IActionService>(_ => null);
            Container.RegisterSingletonType<IContentWidgetCommonService>(_ => null);
        }

        /// <summary>
        /// The manager is resolved on each access, so each use gets whatever the container holds at
        /// that moment.
        /// </summary>
        private IServiceManager Manager => Container.Get<IServiceManager>();

        /// <summary>
        /// The cast exposes the concrete configurator's Routes map, which pairs each operation id
        /// with its method and path and a target.
        /// </summary>
        private VirtualRouteProviderConfigurator Routes => (VirtualRouteProviderConfigurator)Container.Get<IVirtualRouteProviderConfigurator>();

        /// <summary>
        /// Only the id is bound as a parameter; table and column are pasted into the SQL text, so
        /// callers pass fixed names. Rows[0] throws when no row matches.
        /// </summary>
        private object Column(string table, string column, Guid objectId) =>
            Db.ExecuteQuery($"SELECT {column} FROM {table} WHERE [Expression-ObjectID] = @id", ("@id", objectId)).Rows[0][0];

        [Fact]
        public void GetServicesInfo_SavesTheServiceOfALoadedControllerWithItsOperations()
        {
            // implementationType names a type loaded in this process, and save true stores the
            // service built from it.
            ServiceUpdateInfo created = Manager.GetServicesInfo(implementationType: typeof(SampleCatalogController).FullName, save: true).Single();

            Assert.True(created.Created);
            Assert.Equal(new[] { "GetItem:GET", "Save:POST" }, created.Operations.Select(o => o.Name + ":" + o.Type).OrderBy(n => n));
            ServiceInfoEx stored = Container.Get<IServiceRepository>().Get(created.Id);
            // The prefix is the type name without its Controller suffix, so
            // SampleCatalogController gives SampleCatalog. A local controller gets no web server,
            // which shows as Guid.Empty.
            Assert.Equal("SampleCatalog", stored.Prefix);
            Assert.Equal(Guid.Empty, stored.WebServer);
            // Route templates may carry a query part, so only the path before the question mark is
            // compared.
            Assert.Equal(new[] { "GetItem", "Save" }, Manager.GetService(stored.Id).Operations.Select(o => o.RouteTemplate.Split('?')[0]).OrderBy(r => r));
        }

        [Fact]
        public void GetServicesInfo_RefusesATypeThatIsNeitherLoadedNorStored()
        {
            // A name that matches neither a loaded type nor a stored service gives
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Manager.GetServicesInfo(implementationType: "Remote.Unknown", save: true));
        }

        [Fact]
        public void SynchronizeSource_AddsUpdatesAndDeletesAfterTheServersCatalogue()
        {
            // The stub's catalogue now lists only Tickets, with GetTicket changed and CloseTicket
            // new. So a sync must delete Archive and Objects, update Tickets, drop AddTicket and
            // create CloseTicket.
            Stubs.Servers.WebServiceCatalogServer.Current.Services = Newtonsoft.Json.Linq.JArray.Parse(@"[{ ""Name"": ""Tickets"", ""ImplementationType"": ""Remote.TicketsController"",
                ""Documentation"": ""Tickets of the service desk"", ""Prefix"": ""api/tickets"", ""Operations"": [
                { ""ActionName"": ""GetTicket"", ""RelativePath"": ""api/tickets/{id}"", ""RouteTemplate"": ""{id}"", ""HttpMethod"": ""GET"", ""Documentation"": ""Reads a ticket"", ""SupportedOperation"": 1, ""IsPublic"": true },
                { ""ActionName"": ""CloseTicket"", ""RelativePath"": ""api/tickets/{id}/close"", ""RouteTemplate"": ""{id}/close"", ""HttpMethod"": ""POST"", ""IsPublic"": true } ] }]");

            ServiceUpdateInfo[] result = Manager.SynchronizeSource("Remote", null, new RequestInfo(), true);

            Assert.Equal(new[] { "Archive", "Objects" }, result.Where(s => s.Deleted).Select(s => s.Name).OrderBy(n => n));
            ServiceUpdateInfo tickets = result.Single(s => s.Name == "Tickets");
            Assert.True(tickets.Updated);
            Assert.Equal(new[] { "AddTicket:deleted", "CloseTicket:created", "GetTicket:updated" },
                tickets.Operations.Select(o => o.Name + (o.Deleted ? ":deleted" : o.Created ? ":created" : ":updated")).OrderBy(n => n));
            Assert.Equal("Reads a ticket", Column("PLSLWebServiceOperation", "Documentation", GetTicket));
            // Deleting Archive also removes its row in PLSLServiceTypeWebAPI.
            Assert.Equal(0L, Convert.ToInt64(Db.ExecuteQuery("SELECT COUNT(*) FROM PLSLServiceTypeWebAPI WHERE ID = @id", ("@id", Archive)).Rows[0][0]));
            Guid closeTicket = tickets.Operations.Single(o => o.Created).Id;
            Assert.Equal("{id}/close", Column("PLSLWebServiceOperation", "RouteTemplate", closeTicket));
            // The created operation's route is registered at once: method and relative path, sent
            // to the catalogue server's base address.
            Assert.Equal(("POST api/tickets/{id}/close", "http://127.0.0.1:18917"), Routes.Routes[closeTicket]);
        }

        [Fact]
        public void SynchronizeSource_OfAnUnknownServerGivesNothing()
        {
            // An unknown server name yields null rather than an empty array or an exception.
            Assert.Null(Manager.SynchronizeSource("Nowhere", null, new RequestInfo(), true));
        }

        [Fact]
        public void GetOperationDescription_ReadsTheStoredContracts()
        {
            // Name joins the service and operation names, and RelativePath adds the query
            // parameters as placeholders. The internal RequestContract type is not listed among
            // the description's types.
            OperationDescription description = Manager.GetOperationDescription(GetTicket);

            Assert.Equal("Tickets.GetTicket", description.Name);
            Assert.Equal("api/tickets/{id}?full={full}", description.RelativePath);
            Assert.Equal(new[] { "id", "full" }, description.Parameters.Select(p => p.Name));
            Assert.True(description.Parameters[0].IsRequired);
            Assert.Equal("Ticket", description.Return.Type);
            Assert.True(description.Types.Single(t => t.Name == "Priority").IsEnum);
            Assert.DoesNotContain(description.Types, t => t.Name == "RequestContract");
        }

        [Fact]
        public void GetOperationDescription_WithoutContractsGivesNull()
        {
            // Purge has no stored contracts, so there is no description to build.
            Assert.Null(Manager.GetOperationDescription(Purge));
        }

        [Fact]
        public void GenerateCodeExample_BuildsTheRequestWithASampleBody()
        {
            // The help page address is cut back to the application root before the service path is
            // added, so the help part is missing from the example URL.
            string example = Encoding.UTF8.GetString(Manager.GenerateCodeExample(new[] { AddTicket }, "http://web:8080/m42Services/help/x"));

            Assert.Contains("xhr.open('POST', 'http://web:8080/m42Services/api/tickets', true);", example);
            Assert.Contains("request.Method = \"POST\";", example);
            // The sample body is built from the operation's request contract, which is why its
            // Subject property appears.
            Assert.Contains("Subject", example);
        }

        [Fact]
        public void GenerateCodeExample_OfADataApiOperationReadsItsTextResource()
        {
            string example = Encoding.UTF8.GetString(Manager.GenerateCodeExample(new[] { GetObject }, "http://web/m42Services/"));

            // A data API operation takes its example from a stored text resource, with U1 and
            // full=true filled into the path.
            Assert.Contains("'http://web/m42Services/api/data/objects/SPSUserType/" + U1 + "?full=true'", example);
        }

        [Fact]
        public void GenerateCodeExample_WithoutIdsIsRefused()
        {
            // An empty id list is refused with PandoraException.
            Assert.Throws<PandoraException>(() => Manager.GenerateCodeExample(new Guid[0], "http://web/m42Services/"));
        }

        [Fact]
        public void IsMethodAllowed_FollowsPublishingAndTheOperationsAudience()
        {
            // A principal with no roles passes only operations that are open to all in a published
            // service.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("guest"), new string[0]);
            var security = (WebServiceRepositorySecurity)Container.Get<IWebServiceRepositorySecurity>();
            // Published services are cached, so the cache is cleared before checking and again
            // after the database changes.
            security.ResetPublishedServicesCache();

            Assert.True(security.IsMethodAllowed(GetTicket, Tickets, null));
            Assert.False(security.IsMethodAllowed(AddTicket, Tickets, null));
            Assert.False(security.IsMethodAllowed(Purge, Archive, null));

            Db.ExecuteQuery("UPDATE PLSLServiceClassBase SET IsPublished = 1 WHERE [Expression-ObjectID] = @id", ("@id", Archive));
            // Publishing Archive in the database changes nothing while the cached state stands;
            // only after the reset is Purge allowed for the guest.
            Assert.False(security.IsMethodAllowed(Purge, Archive, null));
            security.ResetPublishedServicesCache();
            Assert.True(security.IsMethodAllowed(Purge, Archive, null));
        }

        /// <summary>
        /// Creates and adds a scripted GET operation under a seeded service with the given route.
        /// The script's param block declares a mandatory Name and a Count read from the body.
        /// Adding the record runs the save logic that checks the route and derives the contracts,
        /// so an invalid route makes Add throw.
        /// </summary>
        private ServiceOperationRecord NewScripted(string route)
        {
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<ServiceOperationRecord>("PLSLWebServiceOperationType");
            ServiceOperationRecord record = repository.GetNewRecord();
            record.Operation.Name = "Hello";
            record.Operation.Service = Id("8f57", 0x21);
            record.Operation.RouteTemplate = route;
            record.Operation.IsScripted = true;
            record.Operation.Script = "param([Parameter(Mandatory=$true)][string]$Name, [Location('Body')][int]$Count)\n\"Hello $Name\"";
            record.Operation.ReturnType = "string";
            // A string return type with IsArray set gives OperationType.List and the response type
            // [StringType].
            record.Operation.IsArray = true;
            record.Operation.Adapter.SetValue("Type", "GET");
            repository.Add(record);
            return record;
        }

        [Fact]
        public void SavingAScriptedOperation_DerivesItsContractsAndAddsItsRoute()
        {
            ServiceOperationRecord record = NewScripted("hello/{Name}");

            OperationDescriptorEx stored = Container.Get<IServiceOperationRepository>().Get(record.Id);
            Assert.Equal(OperationType.List, stored.SupportedOperation);
            Assert.Equal("[StringType]", stored.ResponseContract.ContractDescriptor["Type"].ToString());
            // The script's parameters become the request contract: Mandatory marks Name as
            // required, and the Location attribute sets Count's Source.
            var parameters = stored.RequestContract.UsedTypes["RequestContract"]["Descriptor"];
            Assert.True((bool)parameters["Name"]["Required"]);
            Assert.True((bool)parameters["Count"]["Source"]);
            // The route puts the service's prefix in front of the template and targets loopback.
            Assert.Equal(("GET api/tickets/hello/{Name}", "loopback"), Routes.Routes[record.Id]);

            // Deleting the operation also removes its route.
            Container.Get<IServiceOperationRepository>().Delete(record.Id);
            Assert.False(Routes.Routes.ContainsKey(record.Id));
        }

        /// <summary>
        /// A leading slash, an empty segment, a query string and a route of only whitespace are
        /// each refused.
        /// </summary>
        [Theory]
        [InlineData("/hello")]
        [InlineData("hello//x")]
        [InlineData("hello?x=1")]
        [InlineData(" ")]
        public void SavingAScriptedOperation_WithAnInvalidRouteIsRefused(string route)
        {
            Assert.Throws<PandoraException>(() => NewScripted(route));
        }
    }
}
