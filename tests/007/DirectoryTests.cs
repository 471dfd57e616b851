/*
 * Tests how DirectoryService creates directories and checks import permissions. One Connectors
 * object serves as connector service, connection factory and auth service, recording which
 * connector configurations get enabled and deciding which URLs are readable. Each test builds its
 * request with Azure and reads the results back through a fresh service over the fixture's
 * database.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using Valnonex.Contracts.Common.Auth;
using Valnonex.Contracts.Platform.Connector;
using Valnonex.DataLayer.Persistence.Services;
using Valnonex.Hosting.Contracts;
using Valnonex.Http.Client.Contracts;
using Valnonex.Pandora.BizLogic;
using p007::Valnonex.Pandora.BizLogic;
using Valnonex.Pandora.Contracts;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Services.Description.Contracts.Operation;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class DirectoryTests : Part007Fixture
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so Enabled and Readable start
        /// empty every time.
        /// </summary>
        private readonly Connectors _connectors = new Connectors();

        private sealed class Connectors : IGenericConnectorService, IServiceConnectionFactory, IExternalAuthService
        {
            /// <summary>
            /// Gets one entry per Enable call, in call order, with duplicates kept.
            /// </summary>
            public readonly List<Guid> Enabled = new List<Guid>();
            /// <summary>
            /// ValidateUrl accepts only URLs in this set and throws PandoraException for any other,
            /// which the service reports as a failed permission.
            /// </summary>
            public readonly HashSet<string> Readable = new HashSet<string>();
            public OperationDescriptionProxy GetOperationDescription(Guid operationId) => null;
            public void Enable(Guid connectorConfigurationId) => Enabled.Add(connectorConfigurationId);
            /// <summary>
            /// Returns a new random Guid on each call.
            /// </summary>
            public Guid CreateConnection(string name, string sourceConnectionId, Guid scopeId) => Guid.NewGuid();
            public ExternalAuthInfo GetAccessToken(string serviceConnectionId) => new ExternalAuthInfo();
            public bool ValidateUrl(ExternalAuthInfo authInfo, string url, Dictionary<string, string> headers) =>
                Readable.Contains(url) ? true : throw new Valnonex.Common.PandoraException("forbidden");
        }

        /// <summary>
        /// A new DirectoryService is built on every access, so anything that persists between calls
        /// lives in the database, not in the service object.
        /// </summary>
        private DirectoryService Service =>
            new DirectoryService(new DirectoryRepository(Db), _connectors, Container.Get<IDependencyResolver>(), _connectors, _connectors);

        /// <summary>
        /// The import flag sets only EnableImport; login settings and the service connection stay
        /// the same either way.
        /// </summary>
        private static CreateDirectoryInfo Azure(bool import) => new CreateDirectoryInfo
        {
            DirectoryType = DirectoryType.AzureActiveDirectory, Name = "Contoso", TenantId = "contoso",
            Login = new DirectoryLoginSettings { Enabled = true, EntityId = "urn:contoso" },
            Import = new DirectoryImportSettings { ServiceConnectionId = "sc", EnableImport = import, ImportUsers = true },
        };

        [Fact]
        public void AzureDirectoryGetsAnImportConfigurationAndSignIn()
        {
            var response = Service.CreateDirectory(Azure(true));

            // An Azure directory gets the AAD configuration type, and with import on exactly one
            // configuration is enabled.
            Assert.Equal("SPSGenericConnectorConfigurationTypeAAD", response.ConnectorConfigurationType);
            Assert.NotNull(response.ConnectorConfigurationId);
            Assert.Single(_connectors.Enabled);
            // The tenant ID "contoso" is the key for the directory lookup, the login settings and
            // the enabled-login map alike.
            Assert.Equal(response.DirectoryId, Service.GetFirstDirectoryIdByTenant("contoso"));
            Assert.Equal("urn:contoso", Service.GetLoginSettings("contoso").EntityId);
            Assert.True(Service.GetAllEnabledLoginSettings().ContainsKey("contoso"));
        }

        [Fact]
        public void ImportIsStoredButNotEnabledUnlessAsked()
        {
            var response = Service.CreateDirectory(Azure(false));
            // The import configuration is still created, but Enable is never called.
            Assert.NotNull(response.ConnectorConfigurationId);
            Assert.Empty(_connectors.Enabled);
        }

        [Fact]
        public void LdapDirectoryHasNoImportConfiguration()
        {
            var info = Azure(true);
            info.DirectoryType = DirectoryType.Ldap;
            var response = Service.CreateDirectory(info);
            // An LDAP directory still reports a configuration type but gets no configuration ID
            // and enables nothing.
            Assert.Null(response.ConnectorConfigurationId);
            Assert.Equal("SPSGenericConnectorConfigurationTypeLDAP", response.ConnectorConfigurationType);
            Assert.Empty(_connectors.Enabled);
        }

        [Fact]
        public void EachImportPermissionIsValidatedOnItsOwn()
        {
            // Only the users-count URL is readable, so users come out valid and groups do not: a
            // failing check does not fail the other.
            _connectors.Readable.Add("https://graph.microsoft.com/v1.0/users/$count");
            var result = Service.ValidateImportSettings(new DirectoryImportSettings { ServiceConnectionId = "sc" });
            Assert.True(result.ImportUsersValid);
            Assert.False(result.ImportGroupsValid);
        }
    }
}
