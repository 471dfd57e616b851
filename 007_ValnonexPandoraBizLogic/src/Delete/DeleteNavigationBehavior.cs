/*
 * Keeps child navigation items attached when their parent navigation item is deleted, by moving
 * each child up one level. BeforeDelete finds the items whose parent belongs to a deleted
 * navigation object and stores that parent's own Parent and Application in a per-instance cache.
 * AfterDelete then writes those values onto each child and notifies the change observers. The
 * cache is the only link between the two calls, so BeforeDelete must run first on the same
 * instance.
 */
using Valnonex.Contracts.Common;
using Valnonex.Contracts.PowerShell;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.BizLogic.Client.CascadeDelete;
using Valnonex.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Command;

namespace Valnonex.Pandora.BizLogic.Delete
{
	public class DeleteNavigationBehavior : CommonSolutionBuilderDeletBehavior
	{
		/// <summary>
		/// Keyed by the child item's ID; entries are added in BeforeDelete and only read in
		/// AfterDelete.
		/// </summary>
		private readonly Dictionary<Guid, Heritage> _cache = new Dictionary<Guid, Heritage>();
		/// <summary>
		/// Where a child lands after its parent is removed: the removed parent's Parent and
		/// Application, plus the child's object ID used when notifying observers.
		/// </summary>
		public class Heritage
		{
			public Guid Parent { get; set; }
			public int Application { get; set; }
			public Guid ObjectId { get; set; }
		}
		public DeleteNavigationBehavior(IDependencyResolver dependencyResolver)
			: base(dependencyResolver)
		{ }

		public override DeleteObjectRelatedObjectsMapper[] GetRelatedObjectMappers()
		{
			return new DeleteObjectRelatedObjectsMapper[] { };
		}

		public override void BeforeDelete(DeleteObjectsOperationExecutionContext executionContext)
		{
			if (executionContext.DeleteObjects != null && executionContext.DeleteObjects.Count > 0)
			{
				List<Guid> objInNav = (from o in executionContext.DeleteObjects
									   where o.TypeId.Equals(SPSDataEngineSchemaReader.TypeGetIDFromName("PDRNavigationItemType"))
									   select o.Id).ToList();
				// Loads the children of every item whose Expression-ObjectID is in objInNav; the
				// two subqueries read that parent's own Parent and Application as NewParent and
				// NewApplication.
				DataTable navigations = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("PDRNavigationItemClassBase"), "Name, Parent, ID, [Expression-ObjectID] as ObjID, subquery(PDRNavigationItemClassBase as bs, bs.Parent, bs.ID  = base.Parent) as NewParent,subquery(PDRNavigationItemClassBase as bs, bs.Application, bs.ID  = base.Parent) as NewApplication",
					string.Format("Parent in subquery(PDRNavigationItemClassBase as bs, bs.ID, bs.{0})", AsqlHelper.BuildInCondition("[Expression-ObjectID]", objInNav)));
				if (navigations.Rows.Count > 0)
				{
					foreach (DataRow row in navigations.Rows)
					{
						// A null NewParent, meaning the parent was at the top level, becomes
						// Guid.Empty, and a null NewApplication becomes 0; Add throws if the same
						// child ID is cached twice.
						_cache.Add(row.Field<Guid>("ID"), new Heritage()
						{
							Parent = row.IsNull("NewParent") ? Guid.Empty : row.Field<Guid>("NewParent"),
							Application = row.IsNull("NewApplication") ? 0 : row.Field<int>("NewApplication"),
							ObjectId = row.Field<Guid>("ObjID")
						});
					}
				}
			}
			base.BeforeDelete(executionContext);
		}

		public override void AfterDelete(DeleteObjectsOperationExecutionContext executionContext)
		{
			if (executionContext.DeleteObjects != null && executionContext.DeleteObjects.Count > 0)
			{
				if (_cache.Count > 0)
				{
					foreach (var pair in _cache)
					{
						var changedAttributes = new List<string>();
						var attribute = string.Empty;
						var query = string.Empty;
						var filter = string.Format("ID = '{0}'", pair.Key);
						// Example: if the removed parent had an empty Parent and Application 3,
						// the child gets Application 3; if it had Parent G, the child gets Parent
						// G and its Application is left as it is.
						if (pair.Value.Parent.Equals(Guid.Empty) && pair.Value.Application > 0)
						{
							attribute = "Application";
							query = string.Format("'{0}' as Application", pair.Value.Application);
							changedAttributes.Add(attribute);
						}

						if (!pair.Value.Parent.Equals(Guid.Empty))
						{
							attribute = "Parent";
							query = string.Format("'{0}' as Parent", pair.Value.Parent);
							changedAttributes.Add(attribute);
						}
						var heritageCommand = new UpdateQueryCommand(
							SPSDataEngineSchemaReader.ClassGetIDFromName("PDRNavigationItemClassBase"),
							attribute,
							query,
							filter);
						heritageCommand.Execute();

						SolutionBuilderChangeObserverFabric.ForEach(o => o.UpdateFragment(pair.Value.ObjectId,
							"PDRNavigationItemType",
							pair.Key,
							"PDRNavigationItemClassBase",
							false,
							changedAttributes.ToArray()));
					}
				}
			}
			base.AfterDelete(executionContext);
		}
	}
}
