/*
 * Maintains the stored catalogue of web API services and their operations, and builds help
 * material from it. Synchronization compares discovered service descriptions with database
 * records. Services are matched by implementation type, or by name when the stored record has
 * none. The code then adds, updates or deletes services and operations and reports each change to
 * the solution-builder observers. For help, it loads an operation record, fills in missing
 * contracts from the API explorer, and appends query placeholders to its route. It turns the
 * contract JSON into parameter and type descriptions, code samples or proxy objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Common.Mapping;
using Valnonex.Contracts.GDIE.Services.Dummy.Models.Validation;
using Valnonex.DataLayer.Common.Model.Helper;
using Valnonex.DataLayer.Persistence;
using Valnonex.Hosting.Contracts;
using Valnonex.Integration.Search.Contracts;
using Valnonex.Pandora.BizLogic.Framework;
using Valnonex.Pandora.BizLogic.Help.CodeExamples;
using Valnonex.Pandora.BizLogic.Help.Interfaces;
using Valnonex.Pandora.BizLogic.Helpers;

using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Help;
using Valnonex.Pandora.Contracts.Http;
using Valnonex.Pandora.Contracts.Request;
using Valnonex.Pandora.Contracts.Services.DataLayerProvider;
using Valnonex.Pandora.Persistence;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Search;
using Valnonex.Services.Description;
using Valnonex.Services.Description.Contracts;
using Valnonex.Services.Description.Contracts.Extensions;
using Valnonex.Services.Description.Contracts.Operation;
using Valnonex.Services.Description.Discovery;
using Valnonex.Services.Description.Documentation;
using Valnonex.ServiceRepository.Contracts.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer;
using IDataLayerProvider = Valnonex.Pandora.Contracts.Services.DataLayerProvider.IDataLayerProvider;
using OperationInfo = Valnonex.Services.Description.Contracts.OperationDescriptor;

namespace Valnonex.Pandora.BizLogic.Help
{
	/// <summary>
	/// Synchronization results hold only services and operations that were created, updated or
	/// deleted. Deletions stop when the data engine reports protection.
	/// </summary>
	public class ServiceManager : IServiceManager
	{
		/// <summary>
		/// When SynchronizeSource receives a server with this id, it synchronizes from the local
		/// API explorer instead of downloading the server's metadata.
		/// </summary>
		private static readonly Guid DefaultWebServerId = new Guid("a90d7a09-0fa9-e711-a182-f079595b3ec7");

		private readonly IServerRepository _serverRepository;
		private readonly IServiceRepository _serviceRepository;
		private readonly IServiceOperationRepository _operationRepository;
		private readonly IWebApiExplorer _webApiExplorer;
		private readonly IWebApiExplorerFactory _webApiExplorerFactory;
		private readonly IPandoraUserProfile _pandoraUserProfile;
		private readonly InfoUtils.IAssemblyHelper _assemblyHelper;
		private readonly IDependencyResolver _resolver;

		/// <summary>
		/// Maps an operation key to the base name of an embedded example text file. The key is the
		/// full operation name, "_" and the relative path, compared without regard to case. The
		/// path part keeps entries with the same operation name apart. For example, "Fragments.Add"
		/// with a relation path selects "Fragments.AddRelation", while the plain path selects
		/// "Fragments.Add".
		/// </summary>
		private readonly Dictionary<string, string> _resourceExamples =
			new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{
					"Objects.AddObject_api/data/objects/{ciname}",
					"Objects.AddObject"
				},
				{
					"Objects.UpdateObject_api/data/objects/{ciname}?full={full}",
					"Objects.UpdateObject"
				},
				{
					"Objects.DeleteObject_api/data/objects/{ciname}/{objectId}",
					"Objects.DeleteObject"
				},
				{
					"Objects.GetObject_api/data/objects/{ciname}/{objectid}?full={full}",
					"Objects.GetObject"
				},
				{
					"Fragments.Add_api/data/fragments/{ddname}",
					"Fragments.Add"
				},
				{
					"Fragments.Update_api/data/fragments/{ddname}",
					"Fragments.Update"
				},
				{
					"Fragments.GetList_api/data/fragments/{ddname}?where={where}&columns={columns}&pagesize={pagesize}&pagenumber={pagenumber}&sort={sort}",
					"Fragments.GetList"
				},
				{
					"Fragments.Get_api/data/fragments/{ddname}/{fragmentid}",
					"Fragments.Get"
				},
				{
					"Fragments.Delete_api/data/fragments/{ddname}/{fragmentid}",
					"Fragments.Delete"
				},
				{
					"Fragments.Add_api/data/fragments/{ddname}/{fragmentid}/{relationname}/{relationfragmentid}",
					"Fragments.AddRelation"
				},
				{
					"Fragments.Delete_api/data/fragments/{ddname}/{fragmentid}/{relationname}/{relationfragmentid}",
					"Fragments.DeleteRelation"
				},
				{
					"Fragments.GetRelation_api/data/fragments/{ddname}/{fragmentid}/{relationname}?where={where}&columns={columns}&pagesize={pagesize}&pagenumber={pagenumber}&sort={sort}",
					"Fragments.GetRelation"
				},
			};

		public ServiceManager(IServerRepository serverRepository, IServiceRepository serviceRepository,
			IServiceOperationRepository operationRepository, IWebApiExplorer webApiExplorer,
			IWebApiExplorerFactory webApiExplorerFactory,
			IPandoraUserProfile pandoraUserProfile,
			IDependencyResolver resolver, InfoUtils.IAssemblyHelper assemblyHelper)
		{
			_serverRepository = serverRepository;
			_serviceRepository = serviceRepository;
			_operationRepository = operationRepository;
			_webApiExplorer = webApiExplorer;
			_webApiExplorerFactory = webApiExplorerFactory;
			_pandoraUserProfile = pandoraUserProfile;
			_resolver = resolver;
			_assemblyHelper = assemblyHelper;
		}

		/// <summary>
		/// Only the first id is used. The returned bytes are UTF-8 text: either a stored example
		/// for that operation, or generated JavaScript and C# samples.
		/// </summary>
		public byte[] GenerateCodeExample(Guid[] ids, string uri)
		{
			if (ids == null || !ids.Any())
			{
				throw new PandoraException("No operation id");
			}
			var operation = GetOperationDescription(ids.First());
			if (operation == null)
			{
				throw new PandoraException("No operation description");
			}
			// The host is everything before the services path segment, found without regard to
			// case. If the segment is missing, lower becomes 0 and Remove(0) gives an empty host.
			var lower = uri.IndexOf("/m42Services/", StringComparison.OrdinalIgnoreCase);
			if (lower < 0)
			{
				lower = 0;
			}
			var host = uri.Remove(lower);
			var sb = new StringBuilder();
			// For "Objects.AddObject" with path "api/data/objects/{ciname}", the key matches the
			// first dictionary entry and loads the resource "<BaseExample
			// namespace>.Resources.Objects.AddObject.txt".
			var resourceKey = operation.Name + "_" + operation.RelativePath;
			if (_resourceExamples.TryGetValue(resourceKey, out var exampleName))
			{
				var assembly = Assembly.GetExecutingAssembly();
				var resourceName = typeof(BaseExample).Namespace + ".Resources." + exampleName + ".txt";

				// A key that is in the dictionary but has no matching embedded resource throws
				// instead of falling back to generated samples.
				using (var s = assembly.GetManifestResourceStream(resourceName))
				{
					if (s == null)
					{
						throw new PandoraException("UnableLoadExample",
							"Unable to load example for '" + operation.Name + "' operation");
					}
					using (var r = new StreamReader(s))
					{
						// Reads character by character until Peek returns -1 at the end of the
						// stream.
						while (r.Peek() >= 0)
						{
							var c = (char)r.Read();
							sb.Append(c);
						}
					}
				}

				var userId = _pandoraUserProfile.UserId.ToString();
				// The stored templates contain {host} and {userId} placeholders, which are filled
				// with the computed host and the current user's id.
				sb = sb.Replace("{host}", host).Replace("{userId}", userId);
			}
			else
			{
				// Operations without a stored example get a JavaScript sample, four line breaks,
				// and then a C# sample, all in one buffer.
				var jsExample = new JsExample();
				jsExample.Generate(sb, operation, host);
				sb.Append(Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine);

				var cSharpExample = new CSharpExample();
				cSharpExample.Generate(sb, operation, host);
			}

			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		/// <summary>
		/// Returns null when the operation still lacks a request or response contract after
		/// GetOperation has tried to load them from the explorer.
		/// </summary>
		public OperationDescription GetOperationDescription(Guid id)
		{
			var description = new OperationDescription();

			var operation = GetOperation(id);

			if (operation.ResponseContract == null || operation.RequestContract == null)
				return null;

			description.HttpMethod = operation.HttpMethod;
			description.Name = operation.ServiceName + "." + operation.ActionName;
			description.RelativePath = operation.RelativePath;

			description.Documentation = operation.Documentation;

			// Both contracts list their used types as JSON entries. Each entry becomes a type
			// description, and the two sequences are joined with Union.
			description.Types = operation.ResponseContract.UsedTypes.Select(ToOperationType)
				.Union(operation.RequestContract.UsedTypes.Select(ToOperationType))
				.ToArray();

			// The request contract itself is not shown as a type. Its properties become the
			// operation's parameters, and Parameters stays null if no type is named
			// "RequestContract".
			var requestContractType = description.Types.FirstOrDefault(f => f.Name == "RequestContract");
			description.Types = description.Types.Where(f => f.Name != "RequestContract").ToArray();

			description.Parameters = requestContractType?.Properties;

			description.Return = new OperationParameterDescription("Return", operation.ResponseContract.ContractDescriptor);

			return description;
		}

		/// <summary>
		/// The type name is the part after the last underscore in the key, so "Ns_Order" gives
		/// "Order". Properties come from the "Enum" object when present, otherwise from
		/// "Descriptor". This is why enums and classes are flagged apart.
		/// </summary>
		private static OperationTypeDescription ToOperationType(KeyValuePair<string, JToken> s)
		{
			var @operation = (JObject)s.Value;
			bool isEnum = @operation.TryGetValue("Enum", out var jd);
			if (!isEnum)
				operation.TryGetValue("Descriptor", out jd);
			JToken description;
			return new OperationTypeDescription
			{
				Name = s.Key.Split('_').Last(),
				Description = operation.TryGetValue("Documentation", out description) ? description.ToString() : null,
				Properties = ((JObject)jd).Properties()
						.Select(p => new OperationParameterDescription(p.Name, p.Value))
						.ToArray(),
				IsEnum = isEnum
			};
		}

		/// <summary>
		/// Returns the stored record even if loading contracts or extending the route throws. Any
		/// exception is swallowed, so callers may get an operation whose contracts are still null.
		/// </summary>
		public OperationDescriptorEx GetOperation(Guid operationId)
		{
			var operation = _operationRepository.Get(operationId);
			if (operation != null)
			{
				try
				{
					LoadOperationInfo(operation);
				}
				catch
				{
					// ignored
				}
			}
			return operation;
		}

		public OperationDescriptorEx[] LoadScriptedOperations()
		{
			// Scripted operations are found by a filter expression and then each is fetched again
			// by id so that LoadOperation can fill in its details.
			return _operationRepository.GetOperations("IsScripted = 1").Select(so => LoadScriptedOperation(so.Id)).ToArray();
		}

		public OperationDescriptorEx LoadScriptedOperation(Guid id)
		{
			var operation = _operationRepository.Get(id);
			if (operation != null)
			{
				_operationRepository.LoadOperation(operation);
			}
			return operation;
		}

		public OperationDescriptorEx[] LoadQueueProxyOperations()
		{
			return _operationRepository.LoadQueueProxyOperation();
		}

		/// <summary>
		/// Each stored operation gets its relative path from the service prefix. For example,
		/// prefix "api/orders" with template "{id}" gives "api/orders/{id}", and an empty template
		/// gives just the prefix. Unlike GetOperation, exceptions from LoadOperationInfo are not
		/// caught here.
		/// </summary>
		public ServiceInfoEx GetService(Guid serviceId)
		{
			var service = _serviceRepository.Get(serviceId);
			if (service == null)
				return null;

			var operations = _operationRepository.GetOperations(serviceId);

			if (operations != null)
			{
				foreach (var operationInfo in operations)
				{
					operationInfo.RelativePath = !string.IsNullOrEmpty(operationInfo.RouteTemplate)
						? service.Prefix + "/" + operationInfo.RouteTemplate
						: service.Prefix;
					operationInfo.ImplementationType = service.ImplementationType;
					operationInfo.ServiceName = service.Name;
					LoadOperationInfo(operationInfo);
				}
				service.Operations = operations;
			}
			else
			{
				service.Operations = Array.Empty<OperationDescriptorEx>();
			}
			return service;
		}


		public Guid GetServiceId(Guid webServerId, string serviceName)
		{
			return _serviceRepository.GetServiceId(webServerId, serviceName);
		}

		/// <summary>
		/// Without save, nothing is written and an empty array is returned, even when services were
		/// discovered. With save, services are synchronized with no web server (Guid.Empty) and
		/// marked virtual.
		/// </summary>
		public ServiceUpdateInfo[] GetServicesInfo(string controllerName = null, string relativePath = null, string implementationType = null, bool save = false, bool delete = false)
		{
			var serviceUpdateResult = new List<ServiceUpdateInfo>();

			var (webApiExplorer, routeName, isRelativePath) = _webApiExplorerFactory.Create(controllerName, relativePath, implementationType);

			var services = webApiExplorer
				.GetServicesInfo(controllerName, relativePath, implementationType, routeName)
				.ToArray();

			if (save)
			{
				// Deletion runs only when the filter names just an implementation type and nothing
				// was discovered for it. Quotes are doubled inside the filter literal, and
				// DeleteServices with Guid.Empty limits deletion to records without a web server.
				if (services.Length == 0 & delete && controllerName == null && relativePath == null && !string.IsNullOrEmpty(implementationType))
					DeleteServices(Guid.Empty, "ImplementationType = '" + implementationType.Replace("'", "''") + "'", serviceUpdateResult);
				else
					serviceUpdateResult.AddRange(SynchronizeServices(Guid.Empty, services, ServiceSourceType.CloudSynchronization, delete && relativePath == null, delete && (controllerName ?? implementationType ?? relativePath) == null, true));
			}

			return serviceUpdateResult.ToArray();
		}



		/// <summary>
		/// An empty input returns an empty result at once, so deleteServices never clears the
		/// database when nothing was discovered. New services are added in the first loop. Existing
		/// ones are updated in the second loop, together with their operations.
		/// </summary>
		public ServiceUpdateInfo[] SynchronizeServices(Guid serverId, IReadOnlyCollection<ServiceInfo> services, ServiceSourceType sourceType, bool deleteOperations, bool deleteServices = false, bool isVirtual = false)
		{
			var serviceUpdateResult = new List<ServiceUpdateInfo>();
			if (services.Count == 0)
			{
				return serviceUpdateResult.ToArray();
			}


			var server = _serverRepository.GetServer(serverId);
			// An unknown serverId falls back to Guid.Empty and leaves server null, which later
			// affects how contracts are stored.
			serverId = server?.Id ?? Guid.Empty;

			string query;
			// When deleting, every Web API service on this server is loaded, so records absent
			// from the input can be found. Records with a null WebServer count as Guid.Empty.
			// Otherwise only records matching the incoming implementation types or names are
			// loaded.
			if (deleteServices)
			{
				query = string.Format("UsedInTypePLSLServiceTypeWebAPI IS NOT NULL AND ISNULL(WebServer, '{0}') = '{1}'",
					Guid.Empty, serverId);
			}
			else
			{
				query = "ImplementationType".BuildInCondition(services.Where(s => !string.IsNullOrEmpty(s.ImplementationType)).Select(s => s.ImplementationType)) + 
					" OR " +
					"Name".BuildInCondition(services.Where(s => string.IsNullOrEmpty(s.ImplementationType)).Select(s => s.Name));
			}

			var dbServices = _serviceRepository.GetServices(query);




			// Outside development mode, services whose assembly is listed under "svc\\bin" in the
			// product assembly list are dropped from both the incoming and the stored sets. If no
			// incoming service remains, a warning is logged and nothing is changed.
			if (!_pandoraUserProfile.IsDevelopmentMode)
			{
				var assemblies = _assemblyHelper.ReadProductAssembliesList(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), ".."));
				// учитываем только не системные
				var svcAssemblies = assemblies["svc\\bin"];
				services = services.Where(si => !svcAssemblies.ContainsKey($"{si.ImplementationAssembly}.dll"))
					.ToList();
				dbServices = dbServices.Where(sd => !svcAssemblies.ContainsKey($"{sd.ImplementationAssembly}.dll")).ToArray();
				if (services.Count == 0)
				{
					LogFactory.GetLog().Warning("Synchronize Service/Server operation ignores System assemblies and process only custom");
					return serviceUpdateResult.ToArray();
				}
			}
			

			var serviceEditList = new List<ServiceInfoEx>();

			foreach (var serviceInfo in services)
			{
				// Stored records with an implementation type are matched on that type. Records
				// without one are matched on name.
				var service = dbServices.FirstOrDefault(r => !string.IsNullOrEmpty(r.ImplementationType) && r.ImplementationType == serviceInfo.ImplementationType 
					|| string.IsNullOrEmpty(r.ImplementationType) && r.Name == serviceInfo.Name);

				if (service == null)
				{
					serviceUpdateResult.Add(AddService(ServiceInfoEx.FromBase(serviceInfo, server, sourceType)));
				}
				else
				{
					// The incoming description receives the stored Id and ObjectId, so the later
					// Update call and observer notifications refer to the existing record.
					serviceInfo.Id = service.Id;
					var serviceEdit = ServiceInfoEx.FromBase(serviceInfo, server, sourceType);
					serviceEdit.ObjectId = service.ObjectId;
					serviceEditList.Add(serviceEdit);
				}
			}

			if (deleteServices)
			{
				// Selects stored services that no incoming service matches and builds a quoted id
				// list for them, such as "'id1','id2'", for the deletion filter.
				var excludeServices = dbServices.Where(s => !services.Any(si => !string.IsNullOrEmpty(si.ImplementationType) && si.ImplementationType == s.ImplementationType || string.IsNullOrEmpty(si.ImplementationType) && si.Name == s.Name))
					.Select(s => $"'{s.Id}'")
					.ToArray();

				if (excludeServices.Length > 0)
				{
					DeleteServices(serverId, "ID in (" + String.Join(",", excludeServices) + ")", serviceUpdateResult);
				}
			}

			// Observers are resolved once per synchronization, and every change is reported to
			// each of them with ForEach.
			var notifier = _resolver.Get<ISolutionBuilderChangeObserverFabric>();

			foreach (var serviceInfo in serviceEditList)
			{
				var service = dbServices.FirstOrDefault(r =>
					(!string.IsNullOrEmpty(r.ImplementationType) && r.ImplementationType == serviceInfo.ImplementationType) 
						|| (string.IsNullOrEmpty(r.ImplementationType) && r.Name == serviceInfo.Name));

				if (service == null)
					continue;


				ServiceUpdateInfo serviceUpdateInfo = ServiceUpdateInfo.Create(serviceInfo);
				serviceUpdateResult.Add(serviceUpdateInfo);

				var changedAttrs = new List<string>();
				// A null incoming documentation is treated as an empty string, so a stored ""
				// against an incoming null does not count as a change.
				AddField(changedAttrs, service.Prefix != serviceInfo.Prefix, nameof(ServiceInfoEx.RoutePrefix));
				AddField(changedAttrs, service.Documentation != (serviceInfo.Documentation ?? ""), nameof(ServiceInfoEx.Documentation));
				AddField(changedAttrs, service.WebServer != serverId, nameof(ServiceInfoEx.WebServer));

				if (changedAttrs.Count > 0)
				{
					_serviceRepository.Update(serviceInfo);
					notifier.ForEach(o => o.UpdateFragment(service.ObjectId, "PLSLServiceTypeWebAPI", service.Id, "PLSLServiceClassBase", false, changedAttrs.ToArray()));
					serviceUpdateInfo.Updated = true;
				}

				var serviceOperations = _operationRepository.GetOperations(serviceInfo.Id);

				// Contracts are resolved in memory only when the server is unknown and the source
				// is not virtual. This flag is passed to every ServiceUtils.Get call below.
				bool inMemoryContract = server == null && !isVirtual;

				foreach (var operationDescriptor in serviceInfo.Operations)
				{
					// The incoming path includes the service prefix, so the prefix is removed to
					// compare with stored route templates.
					var relativePath = GetRouteTemplate(serviceInfo.Prefix, operationDescriptor.RelativePath);

					// An operation matches on action name, HTTP method and route template. The
					// route comparison ignores "?" and case.
					var items = serviceOperations.Where(w => w.ActionName == operationDescriptor.ActionName
						&& GetRouteTemplateEqaul(w.RouteTemplate, relativePath)
						&& w.HttpMethod == operationDescriptor.HttpMethod).ToArray();

					// These JSON strings are used only to compare against the stored contracts in
					// UpdateServiceOperation.
					var requestContract = ServiceUtils.Get(operationDescriptor.RequestContract, inMemoryContract)?.ToJson();
					var responseContract = ServiceUtils.Get(operationDescriptor.ResponseContract, inMemoryContract)?.ToJson();


					if (items.Length == 0)
					{
						var requestContr = operationDescriptor.RequestContract;
						var responseContr = operationDescriptor.ResponseContract;

						// The contracts are swapped for their resolved form only while the
						// operation is being saved, then restored, so the caller's descriptor
						// keeps its original objects.
						operationDescriptor.RequestContract = ServiceUtils.Get(requestContr, inMemoryContract);
						operationDescriptor.ResponseContract = ServiceUtils.Get(responseContr, inMemoryContract);

						serviceUpdateInfo.Operations.Add(AddServiceOperation(operationDescriptor, serviceInfo));

						operationDescriptor.RequestContract = requestContr;
						operationDescriptor.ResponseContract = responseContr;
					}
					else
					{
						var item = items[0];
						var updated = UpdateServiceOperation(operationDescriptor, item, relativePath,
							requestContract, responseContract, inMemoryContract);

						// Assumes ServiceUpdateInfo.Create already listed this operation. First
						// throws InvalidOperationException if no entry matches on name, route and
						// method.
						var operation = serviceUpdateInfo.Operations.First(w => w.Name == operationDescriptor.ActionName
								&& GetRouteTemplateEqaul(w.RouteTemplate, relativePath)
								&& w.Type == operationDescriptor.HttpMethod);
						operation.Updated = updated;
						operation.Id = item.Id;

						// Extra stored copies of the same operation are deleted, except scripted
						// ones or when protected. A failure on one copy is ignored so the rest
						// still run.
						if (items.Length > 1)
						{
							foreach (var op in items.Skip(1))
							{
								try
								{
									if (!op.IsScripted && CheckAndDelete(op.Id, false))
									{
										notifier.ForEach(o => o.DeleteObject(op.Id, "PLSLWebServiceOperationType", null));
									}
								}
								catch (Exception)
								{
									// ignored
								}
							}
						}
					}
				}

				// Stored operations that no longer match any incoming one are deleted and
				// reported, unless they are scripted or deletion is protected.
				if (deleteOperations)
				{
					foreach (var dbOperation in serviceOperations)
					{
						var operation = serviceInfo.Operations.FirstOrDefault(w => w.ActionName == dbOperation.ActionName
							&& GetRouteTemplateEqaul(w.RouteTemplate, dbOperation.RouteTemplate)
							&& w.HttpMethod == dbOperation.HttpMethod);

						if (operation == null && !dbOperation.IsScripted && CheckAndDelete(dbOperation.Id, false))
						{
							notifier.ForEach(o => o.DeleteObject(dbOperation.Id, "PLSLWebServiceOperationType", null));

							serviceUpdateInfo.Operations.Add(new OperationUpdateInfo { Name = dbOperation.ActionName, Id = dbOperation.Id, Type = dbOperation.HttpMethod, RouteTemplate = dbOperation.RouteTemplate, Deleted = true });
						}
					}
				}
			}

			// Фильтрации нет измененных действий. Что бы в окнах показывать только изменные действия.
			foreach (var serviceUpdateInfo in serviceUpdateResult)
			{
				// A service that was not changed itself keeps only its changed operations. It is
				// then counted as updated if any remain, so a service with two unchanged
				// operations ends up with an empty list and is filtered out below.
				if (!serviceUpdateInfo.Updated && !serviceUpdateInfo.Created && !serviceUpdateInfo.Deleted)
				{
					serviceUpdateInfo.Operations = serviceUpdateInfo.Operations.Where(a => a.Updated || a.Deleted || a.Created).ToList();
					serviceUpdateInfo.Updated = serviceUpdateInfo.Operations.Count > 0;
				}
			}


			// Фильтрации нет измененных сервисов. Что бы в окнах показывать только изменные сервисы.
			return serviceUpdateResult.Where(a => a.Updated || a.Deleted || a.Created).ToArray();
		}

		/// <summary>
		/// The filter expression is combined with a server condition, where Guid.Empty means
		/// "WebServer is NULL", and restricted to Web API services. Operations are deleted first
		/// and their results ignored. A service is reported only when its own deletion went
		/// through.
		/// </summary>
		private void DeleteServices(Guid serverId, string implementationExpression, ICollection<ServiceUpdateInfo> serviceUpdateInfos)
		{
			var serverFilter = serverId == Guid.Empty
				? "WebServer is NULL"
				: string.Format("WebServer = '{0}'", serverId);

			var dbServices = _serviceRepository.GetServices(implementationExpression + " AND " + serverFilter + " AND UsedInTypePLSLServiceTypeWebAPI IS NOT NULL");
			if (dbServices.Length == 0)
				return;

			var operations = _operationRepository.GetOperations("Service in (" +
						String.Join(",", dbServices.Select(s => string.Format("'{0}'", s.Id))) + ")");

			// удаляем все операции
			foreach (var operation in operations)
			{
				CheckAndDelete(operation.Id, false);
			}

			var notifier = _resolver.Get<ISolutionBuilderChangeObserverFabric>();

			foreach (var serviceInfoEx in dbServices)
			{
				if (CheckAndDelete(serviceInfoEx.ObjectId, true))
				{
					notifier.ForEach(o => o.DeleteObject(serviceInfoEx.ObjectId, "PLSLServiceTypeWebAPI", serviceInfoEx.Name));
					serviceUpdateInfos.Add(new ServiceUpdateInfo { Name = serviceInfoEx.Name, Id = serviceInfoEx.ObjectId, Deleted = true });
				}
			}
		}

		/// <summary>
		/// Copies the stored id onto the incoming operation and compares eight attributes. It saves
		/// and notifies only when at least one differs, and returns whether it did. The route
		/// comparison drops "?" but, unlike GetRouteTemplateEqaul, keeps case.
		/// </summary>
		private bool UpdateServiceOperation(OperationDescriptor operation, OperationDescriptorEx dbOperation, string routeTemplate, string requestContract, string responseContract, bool inMemoryContract)
		{
			operation.Id = dbOperation.Id;

			var oldRequestContract = ServiceUtils.Get(dbOperation.RequestContract, inMemoryContract)?.ToJson();
			var oldResponseContract = ServiceUtils.Get(dbOperation.ResponseContract, inMemoryContract)?.ToJson();

			var changedAttrs = new List<string>();

			AddField(changedAttrs, dbOperation.ActionName != operation.ActionName, "Name");
			AddField(changedAttrs, dbOperation.RouteTemplate?.Replace("?", "") != routeTemplate?.Replace("?", ""), nameof(OperationInfo.RouteTemplate));
			AddField(changedAttrs, dbOperation.HttpMethod != operation.HttpMethod, "Type");
			AddField(changedAttrs, oldRequestContract != requestContract, nameof(OperationInfo.RequestContract));
			AddField(changedAttrs, oldResponseContract != responseContract, nameof(OperationInfo.ResponseContract));
			// A null incoming documentation is compared as "", as for services.
			AddField(changedAttrs, dbOperation.Documentation != (operation.Documentation ?? ""), nameof(OperationInfo.Documentation));
			AddField(changedAttrs, dbOperation.SupportedOperation != operation.SupportedOperation, nameof(OperationInfo.SupportedOperation));
			AddField(changedAttrs, dbOperation.IsPublic != operation.IsPublic, nameof(OperationInfo.IsPublic));

			if (changedAttrs.Count > 0)
			{

				var requestContr = operation.RequestContract;
				var responseContr = operation.ResponseContract;

				// Same temporary contract swap as when adding: the resolved contracts are saved,
				// and the originals are restored afterwards.
				operation.RequestContract = ServiceUtils.Get(requestContr, inMemoryContract);
				operation.ResponseContract = ServiceUtils.Get(responseContr, inMemoryContract);

				_operationRepository.Update(operation);

				operation.RequestContract = requestContr;
				operation.ResponseContract = responseContr;

				var notifier = _resolver.Get<ISolutionBuilderChangeObserverFabric>();

				notifier.ForEach(o => o.UpdateFragment(operation.Id, "PLSLWebServiceOperationType", operation.Id, "PLSLWebServiceOperation", false, changedAttrs.ToArray()));

				return true;
			}
			return false;
		}

		private static void AddField(ICollection<string> list, bool condition, string fieldName)
		{
			if (condition)
			{
				list.Add(fieldName);
			}
		}

		/// <summary>
		/// The repository returns a record holding the new operation and its audience. Each gets
		/// its own AddFragment notification, and the result is marked Created.
		/// </summary>
		private OperationUpdateInfo AddServiceOperation(OperationDescriptor operationDescriptor, ServiceInfo serviceInfo)
		{
			var notifier = _resolver.Get<ISolutionBuilderChangeObserverFabric>();

			var record = _operationRepository.Add(operationDescriptor, serviceInfo);

			notifier.ForEach(o => o.AddFragment(record.Id, "PLSLWebServiceOperationType", record.Operation.Id, "PLSLWebServiceOperation"));
			notifier.ForEach(o => o.AddFragment(record.Id, "PLSLWebServiceOperationType", record.Audience.Id, "PDRAudienceClass"));

			return new OperationUpdateInfo
			{
				Created = true,
				Name = record.Operation.Name,
				Type = operationDescriptor.HttpMethod,
				Id = record.Id,
				RouteTemplate = record.Operation.RouteTemplate,
				ProxyHttpMethod = record.Operation.ProxyHttpMethod,
				ProxyRouteTemplate = record.Operation.ProxyRouteTemplate
			};
		}

		/// <summary>
		/// Strips a leading prefix, ignoring case. Prefix "api/orders" with "api/orders/{id}" gives
		/// "{id}", an equal path gives "", and a path not starting with the prefix, or an empty
		/// prefix, returns the path unchanged.
		/// </summary>
		private static string GetRouteTemplate(string prefix, string relativePath)
		{
			if (prefix == "")
				return relativePath;
			if (!relativePath.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase))
				return relativePath;
			if (prefix.Equals(relativePath, StringComparison.InvariantCultureIgnoreCase))
				return "";
			var template = relativePath.Substring(prefix.Length);
			return template.StartsWith("/") ? template.Substring(1) : template;
		}

		/// <summary>
		/// Treats null as empty and ignores "?" and case, so "Items/{id}?" and "items/{id}" are
		/// equal.
		/// </summary>
		internal static bool GetRouteTemplateEqaul(string t1, string t2)
		{
			t1 = t1?.Replace("?", "").ToLower() ?? "";
			t2 = t2?.Replace("?", "").ToLower() ?? "";

			return t1 == t2;
		}

		/// <summary>
		/// Returns '&amp;' when the string already has a query part and '?' otherwise. Both the
		/// relative path and the route template use it, each on its own.
		/// </summary>
		internal static char BuildSeparator(string param)
		{
			return param != null && param.Contains('?') ? '&' : '?';
		}

		/// <summary>
		/// Saves the service, reports it, then adds each operation. Contracts are stored as null
		/// when the service has no web server (Guid.Empty) and restored on the descriptor
		/// afterwards.
		/// </summary>
		private ServiceUpdateInfo AddService(ServiceInfoEx serviceInfo)
		{
			var notifier = _resolver.Get<ISolutionBuilderChangeObserverFabric>();

			var serviceObjectId = _serviceRepository.Add(serviceInfo);

			var operations = new List<OperationUpdateInfo>();
			var serviceUpdateResult = new ServiceUpdateInfo { Id = serviceObjectId, Name = serviceInfo.Name, Created = true };

			notifier.ForEach(o => o.AddFragment(serviceObjectId, "PLSLServiceTypeWebAPI", serviceInfo.Id, "PLSLServiceClassBase"));

			foreach (var operationDescriptor in serviceInfo.Operations)
			{
				var requestContractOp = operationDescriptor.RequestContract;
				var responseContractOp = operationDescriptor.ResponseContract;

				operationDescriptor.RequestContract = serviceInfo.WebServer == Guid.Empty ? null : requestContractOp;
				operationDescriptor.ResponseContract = serviceInfo.WebServer == Guid.Empty ? null : responseContractOp;

				operations.Add(AddServiceOperation(operationDescriptor, serviceInfo));

				operationDescriptor.RequestContract = requestContractOp;
				operationDescriptor.ResponseContract = responseContractOp;
			}

			serviceUpdateResult.Operations = operations;

			return serviceUpdateResult;

		}

		/// <summary>
		/// These server members only pass the call to the server repository.
		/// </summary>
		public ServerInfo GetServer(Guid serverId) => _serverRepository.GetServer(serverId);

		public ServerInfo GetServer(string serverName) => _serverRepository.GetServer(serverName);

		public ServerInfo[] GetServers() => _serverRepository.GetServers();

		public void Update(Guid serverId, ServerInfo serverInfo)
		{
			_serverRepository.Update(serverId, serverInfo);
		}


		public void Update(string serverName, ServerInfo serverInfo)
		{
			_serverRepository.Update(serverName, serverInfo);
		}

		public void Add(ServerInfo serverInfo)
		{
			_serverRepository.Add(serverInfo);
		}

		/// <summary>
		/// Looks up the server by id or name and synchronizes it. An unknown server yields null
		/// instead of a result array.
		/// </summary>
		public ServiceUpdateInfo[] SynchronizeSource(Guid serverId, string implementationType, RequestInfo requestInfo, bool delete)
		{
			var server = _serverRepository.GetServer(serverId);
			return SynchronizeSource(server, implementationType, requestInfo, delete);
		}

		public ServiceUpdateInfo[] SynchronizeSource(string serverName, string implementationType, RequestInfo requestInfo, bool delete)
		{
			var server = _serverRepository.GetServer(serverName);
			return SynchronizeSource(server, implementationType, requestInfo, delete);
		}

		private ServiceUpdateInfo[] SynchronizeSource(ServerInfo server, string implementationType, RequestInfo requestInfo, bool delete)
		{
			if (server == null)
			{
				return null;
			}

			if (server.Id == DefaultWebServerId)
			{
				// Если сервис с типом PLSLServiceTypeWebAPI, а у него есть Web Server. (Мы по умолчанию грузим все Сервисы)
				return GetServicesInfo(null, null, implementationType, true, delete);
			}

			// For other servers, service descriptions are downloaded as JSON from the server's
			// metadata URL, forwarding the caller's Authorization header if there is one.
			var webRequest = new WebClient();

			try
			{
				if (requestInfo.Authorization != null)
				{
					webRequest.Headers.Add("Authorization", requestInfo.Authorization);
				}
				var metaInfoUrl = server.MetaInfoUrl;
				var prefixUrl = metaInfoUrl.StartsWith("/") ? "" : "/";
				metaInfoUrl = (metaInfoUrl.StartsWith("http://") || metaInfoUrl.StartsWith("https://")) ? metaInfoUrl : (requestInfo.Protocol + "://" + requestInfo.Host + prefixUrl + metaInfoUrl);

				webRequest.Headers.Add("Accept", "application/json");
				var result = webRequest.DownloadString(metaInfoUrl);
				var data = result.FromJson<IEnumerable<ServiceInfo>>().ToArray();


				// The delete flag controls both operation and service deletion here. Any failure
				// during download, parsing or synchronization is rethrown wrapped in a
				// PandoraException.
				return SynchronizeServices(server.Id, data, ServiceSourceType.CloudSynchronization, delete, delete);
			}
			catch (Exception ex)
			{
				throw new PandoraException(ex);
			}
		}

		/// <summary>
		/// Fills in missing contracts from the API explorer, then appends query placeholders to
		/// both RelativePath and RouteTemplate. For example, "api/items/{id}" with request
		/// properties id and filter becomes "api/items/{id}?filter={filter}".
		/// </summary>
		private void LoadOperationInfo(OperationDescriptorEx operation)
		{
			if (operation.RequestContract == null || operation.ResponseContract == null)
			{
				var definition = _webApiExplorer.GetServiceOperation(operation.ImplementationType, operation.ServiceName,
					operation.ActionName, operation.RouteTemplate, operation.HttpMethod);
				var op = _webApiExplorer.GetServiceOperation(definition);

				operation.Documentation = op.Documentation;
				operation.RequestContract = op.RequestContract;
				operation.ResponseContract = op.ResponseContract;
				operation.Documentation = op.Documentation;
				operation.RelativePath = op.RelativePath;
			}

			var types = operation.RequestContract?.UsedTypes;
			var route = operation.RelativePath.ToLowerInvariant();

			var queries = new List<string>();
			if (types?.Count > 0 && types.ContainsKey("RequestContract"))
			{
				if (types["RequestContract"]?["Descriptor"] is JObject requestDescription)
				{
					foreach (var property in requestDescription.Properties())
					{
						// A property is skipped when it has a "Source" binding or already appears
						// as a route placeholder, compared in lower case.
						if (property.Value["Source"] != null || route.Contains("{" + property.Name.ToLowerInvariant() + "}"))
						{
							continue;
						}
						var cNameClass = property.Value["Type"]?.ToString();
						// A property whose type is described among the used types is expanded one
						// level into that type's own properties. Any other property is added as a
						// single placeholder.
						if (!string.IsNullOrEmpty(cNameClass) && types.ContainsKey(cNameClass))
						{
							if (types[cNameClass]?["Descriptor"] is JObject descriptor)
							{
								foreach (var prop in descriptor.Properties())
								{
									if (route.Contains("{" + prop.Name.ToLowerInvariant() + "}"))
										continue;
									queries.Add($"{prop.Name}={{{prop.Name}}}");
								}
							}
						}
						else
						{
							queries.Add($"{property.Name}={{{property.Name}}}");
						}
					}
				}
			}

			var extra = string.Join("&", queries);
			if (!string.IsNullOrEmpty(extra))
			{
				operation.RelativePath = operation.RelativePath + BuildSeparator(operation.RelativePath) + extra;
				operation.RouteTemplate = operation.RouteTemplate + BuildSeparator(operation.RouteTemplate) + extra;
			}
		}

		/// <summary>
		/// Throws instead of returning null when the operation has no request or response contract.
		/// </summary>
		public OperationDescriptionProxy GetOperationDescriptionProxy(Guid id)
		{
			var description = GetOperationDescription(id);
			if (description == null)
			{
				throw new PandoraException("No operation description");
			}
			return MapToOperationDescriptionProxy(description);
		}

		/// <summary>
		/// Copies the description field by field. Parameters and Types stay unset when null on the
		/// source, and each type's Properties array is expected to be non-null.
		/// </summary>
		private static OperationDescriptionProxy MapToOperationDescriptionProxy(OperationDescription description)
		{
			var result = new OperationDescriptionProxy
			{
				RelativePath = description.RelativePath,
				Return = description.Return.Name,
				ReturnType = description.Return.Type,
				ReturnDescription = description.Return.Description
			};

			if (description.Parameters != null)
			{
				result.Parameters = new OperationParameterDescriptionProxy[description.Parameters.Length];
				for (var i = 0; i < description.Parameters.Length; i++)
				{
					result.Parameters[i] = new OperationParameterDescriptionProxy
					{
						Description = description.Parameters[i].Description,
						Name = description.Parameters[i].Name,
						Title = description.Parameters[i].Title,
						Type = description.Parameters[i].Type,
						Value = description.Parameters[i].Value
					};
				}
			}

			if (description.Types != null)

			{
				result.Types = new OperationTypeDescriptionProxy[description.Types.Length];
				for (var i = 0; i < description.Types.Length; i++)
				{
					result.Types[i] = new OperationTypeDescriptionProxy
					{
						Title = description.Types[i].Title,
						Name = description.Types[i].Name,
						IsEnum = description.Types[i].IsEnum,
						Type = description.Types[i].Type,
						Value = description.Types[i].Value,
						Description = description.Types[i].Description,
						Properties = new OperationParameterDescriptionProxy[description.Types[i].Properties.Length]
					};
					for (var j = 0; j < description.Types[i].Properties.Length; j++)
					{
						result.Types[i].Properties[j] = new OperationParameterDescriptionProxy
						{
							Description = description.Types[i].Properties[j].Description,
							Name = description.Types[i].Properties[j].Name,
							Value = description.Types[i].Properties[j].Value,
							Title = description.Types[i].Properties[j].Title,
							Type = description.Types[i].Properties[j].Type
						};
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false without deleting when the data engine reports protection, so callers
		/// report or notify only on true. isService chooses between the service and operation
		/// repositories.
		/// </summary>
		private bool CheckAndDelete(Guid id, bool isService)
		{
			var isProtected = SPSDataEngine.Instance().IsProtected;
			if (isProtected)
				return false;

			if (isService)
			{
				_serviceRepository.Delete(id);
			}
			else
			{
				_operationRepository.Delete(id);
			}
			return true;
		}
	}
}
