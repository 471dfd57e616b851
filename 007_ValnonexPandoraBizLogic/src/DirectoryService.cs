/*
 * Creates directory records and, for Azure Active Directory, sets up their import connector. It
 * also checks whether an import's credentials can reach the Microsoft Graph group and user counts,
 * and passes login-settings and tenant lookups straight to the directory repository. Creation runs
 * entirely inside the delegate handed to DbProvider.RunInUiTransaction. The repository first
 * stores the directory, then the AAD branch creates a service connection and adds an import
 * configuration tied to the returned service id. Validation fetches one access token and reuses it
 * for both probe requests.
 */
using System;
using System.Collections.Generic;
using Valnonex.Api.DbClient;
using Valnonex.Common;
using Valnonex.Contracts.Platform.Connector;
using Valnonex.DataLayer.Persistence.Services;
using Valnonex.Http.Client.Contracts;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Directory;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.ServiceConnection.Contracts;

namespace Valnonex.Pandora.BizLogic
{
	public class DirectoryService : IDirectoryService
	{
		private readonly IDirectoryRepository _directoryRepository;
		private readonly IGenericConnectorService _genericConnectorService;
		private readonly IDependencyResolver _resolver;
		private readonly IExternalAuthService _authService;
		private readonly IServiceConnectionFactory _serviceConnectionFactory;

		public DirectoryService(IDirectoryRepository directoryRepository, IGenericConnectorService genericConnectorService,
			IDependencyResolver resolver, IExternalAuthService authService, IServiceConnectionFactory serviceConnectionFactory)
		{
			_directoryRepository = directoryRepository;
			_genericConnectorService = genericConnectorService;
			_resolver = resolver;
			_authService = authService;
			_serviceConnectionFactory = serviceConnectionFactory;
		}

		/// <summary>
		/// Returns the new directory id plus fields that depend on the type: AAD yields the generic
		/// connector configuration id and the AAD type string, LDAP yields only its type string
		/// with a null id, and any other type leaves both null.
		/// </summary>
		public CreateDirectoryResponse CreateDirectory(CreateDirectoryInfo data)
		{
			return new DbProvider(_resolver).RunInUiTransaction(() =>
			{
				var (dirId, serviceId) = _directoryRepository.CreateDirectory(data);

				Guid? newGenericConnectorConfigurationId = null;
				string newGenericConnectorConfigurationType;
				switch (data.DirectoryType)
				{
					case DirectoryType.AzureActiveDirectory:
						// The service connection is created before the import configuration
						// because that configuration takes its id; data.Import is dereferenced
						// here, so AAD requests need it set.
						var scConnectionId = _serviceConnectionFactory.CreateConnection(data.Name, data.Import.ServiceConnectionId, data.ScopeId);
						var (connectorConfigId, genericConnectorConfigId) = _directoryRepository.AddAadImportConfiguration(serviceId, data.TenantId, scConnectionId, data.Import);
						newGenericConnectorConfigurationId = genericConnectorConfigId;
						// The connector is enabled only when import is requested; otherwise the
						// configuration is stored without an Enable call.
						if (data.Import.EnableImport)
						{
							_genericConnectorService.Enable(connectorConfigId);
						}
						
						newGenericConnectorConfigurationType = "SPSGenericConnectorConfigurationTypeAAD";
						break;
					case DirectoryType.Ldap:
						newGenericConnectorConfigurationType = "SPSGenericConnectorConfigurationTypeLDAP";
						break;
					default:
						newGenericConnectorConfigurationType = null;
						break;
				}

				return new CreateDirectoryResponse
				{
					DirectoryId = dirId,
					ConnectorConfigurationId = newGenericConnectorConfigurationId,
					ConnectorConfigurationType = newGenericConnectorConfigurationType
				};
			});
		}

		public ValidateDirectoryImportResponse ValidateImportSettings(DirectoryImportSettings importSettings)
		{
			var authInfo = _authService.GetAccessToken(importSettings.ServiceConnectionId);

			bool TestUrl(string url)
			{
				// Only PandoraException is turned into false; any other exception from ValidateUrl
				// propagates out of ValidateImportSettings.
				try
				{
					return _authService.ValidateUrl(authInfo, url, new Dictionary<string, string>
					{
						{ "consistencylevel", "eventual" },
						{ "accept", "text/plain" }
					});
				}
				catch (PandoraException)
				{
					return false;
				}
			}

			// Groups and users are probed separately, so a connection may pass for one and fail
			// for the other.
			return new ValidateDirectoryImportResponse
			{
				ImportGroupsValid = TestUrl($"https://graph.microsoft.com/v1.0/groups/$count"),
				ImportUsersValid = TestUrl($"https://graph.microsoft.com/v1.0/users/$count")
			};
		}

		/// <summary>
		/// Like the two methods after it, this returns the repository's result unchanged.
		/// </summary>
		public DirectoryLoginSettings GetLoginSettings(string tenantId)
		{
			return _directoryRepository.GetLoginSettings(tenantId);
		}

		public IDictionary<string, DirectoryLoginSettings> GetAllEnabledLoginSettings()
		{
			return _directoryRepository.GetAllEnabledLoginSettings();
		}

		public Guid? GetFirstDirectoryIdByTenant(string tenant)
		{
			return _directoryRepository.GetFirstDirectoryIdByTenant(tenant);
		}
	}
}
