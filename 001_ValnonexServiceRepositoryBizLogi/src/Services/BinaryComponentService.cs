/*
 * Runs the binary component service on top of a component repository, an assemblies manager and a
 * database provider. Read methods take records from the repository and normalize them before
 * returning, filling assembly and icon URIs from repository settings. Registration checks each
 * item, then checks the whole batch, and adds one adapted record per item. Assembly queries pass
 * straight to the assemblies manager, which the constructor resolves from the service locator
 * rather than receiving it as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valnonex.Common.DomainModel;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;

namespace Valnonex.ServiceRepository.BizLogic.Services {
	public class BinaryComponentService : IBinaryComponentService {
		private readonly IObjectRecordFactory _recordFactory;
		private readonly IDbProvider _dbProvider;

		private ITypeAdapter Adapter { get; set; }

		public RepositoryAssembliesManager AssembliesManager { get; set; }

		public BinaryComponentService(IBinaryComponentRepository repository, IObjectRecordFactory recordFactory, IBinaryComponentValidator validator, IDbProvider dbProvider)
		{
			Repository = repository;
			Validator = validator;
			Adapter = TypeAdapterFactory.CreateAdapter();
			_recordFactory = recordFactory;
            // The manager comes from the service locator, not from the constructor's arguments;
            // the public setter lets a caller replace it afterwards.
            AssembliesManager = ServiceLocator.Current.GetInstance<RepositoryAssembliesManager>();
			_dbProvider = dbProvider;
		}

		#region IBinaryComponentService Members

		public IBinaryComponentValidator Validator { get; set; }

		public IBinaryComponentRepository Repository { get; set; }

		public BinaryComponentInfo[] GetComponentsByIds(Guid[] ids)
		{
			// Every binary component is fetched and then filtered in memory, so ids with no match
			// are dropped silently and results keep the repository's order, not the order of ids.
			var binaryComponents = new List<BinaryComponentInfo>(Repository.GetComponents(new ComponentSearchCreteria { Type = ComponentType.BinaryComponent }).Where(component => ids.ToList().Contains(component.Id)));
			binaryComponents.ForEach(NormalizeBinaryComponent);
			return binaryComponents.ToArray();
		}

        /// <summary>
        /// Ids with no matching assembly are skipped rather than reported.
        /// </summary>
        public RepositoryAssemblyInfo[] GetRepositoryAssemblyInfo(Guid[] ids) => AssembliesManager.GetAssemblies().Where(a => ids.Contains(a.Id)).ToArray();

		public BinaryComponentInfo GetComponent(Guid componentId)
		{
			var component = Repository.GetComponent(componentId);
			NormalizeBinaryComponent(component);
			return component;
		}

		public BinaryComponentInfo[] GetComponents(AdvancedComponentSearchCreteria searchCreteria)
		{
			var components = Repository.GetComponents(searchCreteria);
			NormalizeBinaryComponents(components);
			return components;
		}

		public BinaryComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria)
		{
			var components = Repository.GetComponents(searchCreteria);
			NormalizeBinaryComponents(components);
			return components;
		}

		public string[] GetAssemblyNotRegisteredActivityTypes(Guid assemblyId) {
			return AssembliesManager.GetAssemblyNotRegisteredActivityTypes(assemblyId);
		}

		public RepositoryAssemblyInfo[] GetAssemblies() {
			return AssembliesManager.GetAssemblies();
		}

		/// <summary>
		///     Extract component version data
		/// </summary>
		/// <returns>component version data</returns>
		public FileVersion[] GetBinaryComponents()
		{
			return AssembliesManager.GetBinaryComponents();
		}

		/// <summary>
		///     Register array of component versions
		/// </summary>
		/// <param name="components">components needs to be registered</param>
		public void Register(RegisterBinaryComponentInfo[] components) {
			// A null or empty batch is rejected before any validation runs.
			if (components == null || components.Length == 0) throw new Exception("The passed components collection is empty");
			foreach (var componentVersion in components)
			{
				// The result of each per-item check is discarded, so this step stops registration
				// only by throwing.
				Validator.CanRegisterComponent(componentVersion);
			}
			// The batch check runs after the per-item checks; when it returns false nothing is
			// added and no error is raised.
			if (Validator.CanRegister(components, true, true, null)) {
			    foreach (var binaryComponent in components)
			    {
			        var component = _recordFactory.CreateRecord<BinaryComponentRecord>(c =>
			        {
			            // WorkerCompatible is set after adapting, so it overrides whatever value
			            // the adapter copied.
			            Adapter.Adapt(binaryComponent, c);
			            //if component is not a Workflow Component we need to set WorkerCompatible to True
			            c.WorkerCompatible = true;
			        });
			        // The record is passed by reference, so the repository can replace the
			        // instance.
			        Repository.Add(ref component);
			    }
			}
		}

		public WorkflowComponentPropertyInfo[] GetComponentProperties(Guid componentFragmentId) {
			// An empty id is rejected with ArgumentNullException even though a Guid cannot be
			// null.
			if (componentFragmentId == Guid.Empty) throw new ArgumentNullException("componentFragmentId");
			var binaryComponentClassId = _dbProvider.ClassGetIdFromName(BinaryComponentRepository.PLSLBinaryComponentClassBase);
			// Maps the fragment id to its owning component's object id through the binary
			// component class; the cast throws if the stored value is not a Guid.
			var componentId = (Guid)_dbProvider.GetClassValue(binaryComponentClassId, componentFragmentId, "[Expression-ObjectID]");
			var binaryComponent = Repository.Get(componentId);

			// Properties are read from the component's implementation assembly and type.
			return AssembliesManager.GetBinaryComponentProperties(binaryComponent.ImplementationAssemblyId, binaryComponent.ImplementationType);
		}

		public void Activate(Guid componentId) {
			// Activation validates by the repository's type id and the component id; when
			// validation fails, the state stays unchanged and no error is raised.
			if (Validator.CanActivate(Repository.TypeId, componentId))
				Repository.UpdateState(componentId, ComponentState.Active);
		}

		public void Deactivate(Guid componentId)
		{
			// Deactivation loads the record first, so a missing component raises
			// ComponentNotFoundException before validation.
			if (Validator.CanDeactivate(GetAndCheckComponent(componentId)))
				Repository.UpdateState(componentId, ComponentState.Inactive);
		}

		public void Delete(Guid componentId) {
			Repository.Remove(Repository.Get(componentId));
		}

		public bool HasComponent(Guid componentId) {
			return Repository.Has(componentId);
		}

	    public AssemblyInfo[] GetAllowedAssemblyNames() => AssembliesManager.GetAllowedAssemblyNames();

	    #endregion

		#region Mehtods

		private static void NormalizeBinaryComponent(BinaryComponentInfo version) {
			NormalizeBinaryComponents(new[] { version });
		}

		private static void NormalizeBinaryComponents(IEnumerable<BinaryComponentInfo> versions) {
			foreach (var binaryComponentInfo in versions) {
				// Only components whose assembly has a name get URIs, and the icon URI is set
				// inside this same branch, so a component without a named assembly keeps its
				// IconUri unchanged.
				if(binaryComponentInfo.Assembly !=null && !string.IsNullOrEmpty(binaryComponentInfo.Assembly.Name)) {
					binaryComponentInfo.Assembly.Uri = RepositorySettings.GetRepositoryAssemblyUri(binaryComponentInfo.Assembly.Name);
	                binaryComponentInfo.IconUri = RepositorySettings.GetRepositoryImageUri(binaryComponentInfo.Icon);
				}
			}
		}

		private BinaryComponentRecord GetAndCheckComponent(Guid objectId) {
			var result = Repository.Get(objectId);
			if (result != null)
				return result;
			// Raised from Deactivate when the repository returns no record for the id.
			throw new Components.ComponentNotFoundException { ComponentId = objectId };
		}
		#endregion
	}
}
