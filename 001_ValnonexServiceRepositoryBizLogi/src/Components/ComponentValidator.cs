/*
 * Decides whether a component may be locked, activated, deactivated or registered, returning false
 * or throwing a localized component exception depending on throwException. Lock and state checks
 * read the ComponentRecord in memory, while activation, deactivation and registration also query
 * the data layer through DbProvider with filter strings built by string formatting. CanDeactivate
 * finishes with CanLock, so its checks run in sequence: dependent released versions first, then
 * the lock owner, then the inactive state.
 */
using System;
using System.Text.RegularExpressions;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System.Data;
using System.Linq;
using Valnonex.Common;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
	public class ComponentValidator : IComponentValidator
	{
		public IUserProvider UserProvider { get; set; }
		public IDbProvider DbProvider { get; set; }

		public ComponentValidator(IUserProvider userProvider, IDbProvider dbProvider)
		{
			UserProvider = userProvider;
			DbProvider = dbProvider;
		}

		/// <summary>
		/// Runs the lock-owner check first, so a component locked by someone else reports
		/// ComponentLockedException even when it is also inactive.
		/// </summary>
		public bool CanLock(ComponentRecord component, bool throwException = false)
		{
			if (!CheckObjectLock(component, throwException))
				return false;

			if (component.State == ComponentState.Inactive)
			{
				if (throwException)
				{
					throw new ComponentInInvalidStateException
					{
						CurrentState = component.State,
						ComponentId = component.Id,
						ComponentName = component.Name,
						Details = LocalizationHelper.GetResourceString(typeof (ComponentValidator), "Error.Inactive")
					};
				}
				return false;
			}

			return true;
		}


		protected bool CheckObjectLock(ComponentRecord component, bool throwException)
		{
			var lockInfo = component.Lock;
			// A lock blocks only when it names a real user other than the current one; a lock with
			// an empty user id, or one held by the caller, passes.
			if (lockInfo != null && lockInfo.UserId != Guid.Empty && lockInfo.UserId != UserProvider.GetCurrentUser())
			{
				if (throwException)
				{
					throw new ComponentLockedException
					{
						ComponentName = component.Name, 
						ComponentId = component.Id, 
						UserId = lockInfo.UserId
					};
				}
				return false;
			}
			return true;
		}


		public bool CanActivate(Guid typeId, Guid componentId, bool throwException = false)
		{
			// A missing or unparsable state value becomes -1, which is treated as not found and
			// throws regardless of throwException.
			var state = ConvertHelper.ParseInt(DbProvider.GetValue(typeId, componentId, "RelatedSPSCommonClassBase.State"),
			                                   -1);
			if (state == -1)
			{
				throw new ComponentNotFoundException
				{
					ComponentId = componentId
				};
			}
			return CanActivate(componentId, (ComponentState)state, throwException);
		}

		private bool CanActivate(Guid componentId, ComponentState state, bool throwException = false)
		{
			// Only an inactive component can be activated; any other state fails here before the
			// dependency query runs.
			if (state  != ComponentState.Inactive)
			{
				if (throwException)
				{
					throw new ComponentInInvalidStateException()
					{
						Details = LocalizationHelper.GetResourceString(typeof(ComponentValidator), "Error.Inactive"),
						ComponentId = componentId,
						CurrentState = state
					};
				}
				return false;
			}

			// Finds inactive components that are dependencies of a current version whose object id
			// equals componentId; {0} is the id and {1} the inactive state number.
			var inactiveDependencies = DbProvider.GetData("PLSLComponentClassBase",
			                                              "Name AS Name",
			                                              string.Format(
				                                              @"T(SpsCommonClassBase).State = {1}
							AND EXISTS(SUBQUERY(PLSLXamlComponentClassVersion as Dep, Dep.ID, 
									Dep.DependsOnComponents.ID = base.ID AND Dep.ID = Dep.T(PLSLXamlComponentClassBase).CurrentVersion.ID AND Dep.[Expression-ObjectID] = '{0}'))",
				                                              componentId,
				                                              (int) ComponentState.Inactive));

			if (inactiveDependencies != null && inactiveDependencies.Rows.Count > 0)
			{
				if (throwException)
				{
					// Names are collected only when throwing, so the false path skips building the
					// message.
					var names = inactiveDependencies.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseString(row["Name"], string.Empty)).ToArray();

					var exception = new ComponentOperationNotAllowedException
					{
						Details = LocalizationHelper.GetResourceString(typeof (ComponentValidator),
						                                               "Error.CanActivate.DependsOnInactive",
						                                               string.Join(", ", names))
					};
					throw exception;
				}
				return false;
			}

			return true;
		}

		public bool CanActivate(ComponentRecord component, bool throwException = false)
		{
			return CanActivate(component.Id, component.State, throwException);
		}


		private static void ValidateName(string name)
		{
			if (String.IsNullOrEmpty(name))
			{
				throw new ComponentException(LocalizationHelper.GetResourceString(typeof(ComponentValidator), "Error.CanRegister.WothoutName")); 
			}
			// Any character outside letters, digits, dot, hyphen and underscore fails, so
			// "my.comp-1" passes while "my comp" is rejected.
			if (Regex.IsMatch(name, @"[^\.\-_0-9a-zA-Z]+"))
			{
				throw new ComponentException(LocalizationHelper.GetResourceString(typeof(ComponentValidator), "Error.CanRegister.NameInvalidCharacters")); 
			}
		}


		public virtual bool CanRegisterComponent(ComponentDetails component)
		{
			// Name is validated before the query, which is why it can be inserted without
			// escaping: the allowed characters include no apostrophe, while Title gets its quotes
			// doubled.
			ValidateName(component.Name);

			// A missing title is filled from the name, changing the caller's object.
			if (component.Title == null)
			{
				component.Title = component.Name;
			}

			var data = DbProvider.GetData(ComponentRepository<XamlComponentRecord>.PLSLComponentClassBase, "Name, Title",
			                              string.Format("Name = '{0}' OR Title = '{1}'", component.Name, component.Title.Replace("'", "''")));

			// Either returns true or throws; only the first matching row is examined, and a
			// case-insensitive name match is reported ahead of a title conflict.
			if (data.Rows.Count > 0)
			{
				var row = data.Rows[0];
				if (string.Compare((string) row["Name"], component.Name, StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					throw new ComponentException(LocalizationHelper.GetResourceString(typeof (ComponentValidator),
					                                                                  "Error.CanRegister.SameTechicalName", component.Name));
				}
				throw new ComponentException(LocalizationHelper.GetResourceString(typeof (ComponentValidator),
				                                                                  "Error.CanRegister.SameTitle", component.Title));
			}
			return true;
		}

		public virtual bool CanDeactivate(Guid typeId, ComponentRecord component, bool throwException = false)
		{
			// Finds released versions in the active common state that this component's record
			// links as depended XAML versions; any match blocks deactivation and their component
			// names go into the message.
			var data =  DbProvider.GetData("PLSLXamlComponentClassVersion", "T(PLSLComponentClassBase).Name AS Name",
				string.Format(@"
							State = {0} AND T(SPSCommonClassBase).State = {1}
							AND EXISTS(SUBQUERY(PLSLComponentClassBase as Dep, Dep.ID, 
									Dep.DependedXamlVersions.ID = base.ID AND Dep.[Expression-ObjectID] = '{2}'))",
									(int) ComponentVersionState.Released, (int) ComponentState.Active, component.Id));

			if (data != null && data.Rows.Count > 0)
			{
				if (throwException)
				{
					var names = data.Rows.Cast<DataRow>().Select(row => ConvertHelper.ParseString(row["Name"], string.Empty)).ToArray();

					throw new ComponentException(LocalizationHelper.GetResourceString(typeof (ComponentValidator),
					                                                                  "Error.CanDeactivate.DependentReleasedVersions",
					                                                                  string.Join(", ", names)));
				}
				return false;
			}

			// With no blocking dependents the decision falls to CanLock, which also rejects a
			// component that is already inactive.
			return CanLock(component, throwException);
		}
	}
}
