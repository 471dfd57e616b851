/*
 * Validates and normalises navigation item records before they are written, and clears the
 * navigation cache after an add, modify or remove. On add it requires a title, derives a unique
 * Name from it and may set the owner. On modify it checks the visibility condition against the
 * user table and walks the stored parent chain to refuse self-links, missing parents and cycles.
 * On save it enforces the parent/application and widget rules and assigns a default position. Each
 * table query goes through IDbProvider.GetUnsecureData with a filter string built from the
 * record's values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	public class NavigationEntityBehavior : CommonSolutionBuilderBehavior<NavigationItemRecord>
	{
		private readonly IDbProvider _dbProvider;

		public NavigationEntityBehavior(IDependencyResolver resolver) : base(resolver)
		{
			_dbProvider = resolver.Get<IDbProvider>();
		}

		public override void OnAdding(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			if (string.IsNullOrWhiteSpace(dbRecord.NavigationItemFragment.Title))
				throw new PandoraException("TitleMustBeDefined", "`Title` must be defined");
			// Name keeps only the word characters of the title: each space becomes an underscore
			// and every other non-word character is dropped, e.g. title "Sales Report #1" gives
			// "Sales_Report_1".
			dbRecord.NavigationItemFragment.Name =
				Regex.Replace(dbRecord.NavigationItemFragment.Title, @"[^\w]",
					me => me.Value == " " ? "_" : "", RegexOptions.Singleline);
			// Finds stored names that start with the new name, removes the base name from each and
			// keeps the numeric remainders, with an exact match counting as 0; the highest value
			// plus one is appended. E.g. with "Sales_Report" and "Sales_Report3" stored, the new
			// name becomes "Sales_Report4", while non-numeric remainders such as "Sales_ReportX"
			// are ignored; with no matches the name is unchanged.
			int[] res =
				_dbProvider.GetUnsecureData("PDRNavigationItemClassBase", "Name as Name",
						"Name like '" + dbRecord.NavigationItemFragment.Name + "%'", r =>
						{
							var n = ((string) r["Name"]).Replace(dbRecord.NavigationItemFragment.Name, "");
							if (string.IsNullOrWhiteSpace(n))
								return new
								{
									res = 0,
									isDigit = true
								};
							int i;
							var isDigit = int.TryParse(n, out i);
							return new
							{
								res = i,
								isDigit
							};
						})
					.Where(w => w.isDigit).Select(s => s.res).OrderByDescending(o => o).ToArray();
			if (res.Length > 0)
				dbRecord.NavigationItemFragment.Name += (res[0] + 1).ToString();
			// base.OnAdding runs last, after Name and, for type "W" outside development mode,
			// Owner have been set.
			var profile = DependencyResolver.Get<IPandoraUserProfile>();
			if (dbRecord.NavigationItemFragment.ImplementationType == "W"
				&& !profile.IsDevelopmentMode)
			{
				dbRecord.NavigationItemFragment.Owner = profile.UserId;
			}
			base.OnAdding(dbRecord, context);
		}

		public override void OnModifing(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			if (string.IsNullOrWhiteSpace(dbRecord.NavigationItemFragment.Title))
				throw new PandoraException("TitleMustBeDefined", "`Title` must be defined");
			var id = dbRecord.NavigationItemFragment.Id;
			var parent = dbRecord.NavigationItemFragment.Parent;
			// The visibility condition is checked twice: first by ISchemaService against
			// SPSUserClassBase, then by using it as the filter of a count query on that table. Any
			// exception from the query is rethrown as InvalidVisibilityCondition with the original
			// message.
			if (!string.IsNullOrEmpty(dbRecord.NavigationItemFragment.VisibilityCondition))
			{
				var schemaValidationResult = DependencyResolver.Get<ISchemaService>().ValidateCondition("SPSUserClassBase", dbRecord.NavigationItemFragment.VisibilityCondition);
				if (!schemaValidationResult.IsValid)
					throw new PandoraException(true, "InvalidVisibilityCondition", "The provided Visibility Condition is invalid. {0}", schemaValidationResult.ErrorMessage);
				try
				{
					DependencyResolver.Get<IDbProvider>().GetUnsecureData("SPSUserClassBase", "count(1) as cnt", dbRecord.NavigationItemFragment.VisibilityCondition);
				}
				catch (Exception e)
				{
					throw new PandoraException(true, "InvalidVisibilityCondition", "The provided Visibility Condition is invalid. {0}", e.Message);
				}
			}
			// A root item has no chain to check, so the base hook runs and the method returns.
			if (parent == Guid.Empty)
			{
				base.OnModifing(dbRecord, context);
				return;
			}
			if (parent == id)
				throw new PandoraException("NavigationItemLinkToItself", "Navigation item cannot link to itself");
			// Builds an Id→Parent map of every other item, with NULL parents mapped to Guid.Empty;
			// the walk below uses the record's new parent, not its stored one.
			var rows = _dbProvider.GetUnsecureData("PDRNavigationItemClassBase", "Id as Id, Parent as Parent", $"Id <> '{id}'",
					r => new
					{
						Id = (Guid)r[0],
						Parent = r[1] == DBNull.Value ? Guid.Empty : (Guid)r[1]
					})
				.ToDictionary(k => k.Id, v => v.Parent);
			if (!rows.ContainsKey(parent))
				throw new PandoraException("ParentNavigationDoesNotExist", "Parent Navigation Item does not exist.");
			// Walks upward from the new parent, collecting visited ids and starting with the item
			// itself. Reaching Guid.Empty ends the walk successfully, and reaching a visited id
			// means a cycle. E.g. moving A under C, where C's parent is B and B's parent is A: set
			// {A}, add C, step to B, add B, step to A, which is already in the set, so WrongParent
			// is thrown.
			var set = new HashSet<Guid> { id };
			for (;;)
			{
				set.Add(parent);
				// A parent missing from the map partway up means a broken chain, and it is
				// reported the same way as a missing direct parent.
				if (rows.TryGetValue(parent, out var r2))
					parent = r2;
				else
					throw new PandoraException("ParentNavigationDoesNotExist", "Parent Navigation Item does not exist.");
				if (parent == Guid.Empty)
				{
					base.OnModifing(dbRecord, context);
					return;
				}
				if (!set.Contains(parent))
					continue;
				throw new PandoraException("WrongParent",
					"Wrong Parent. One of the Parent Navigation Item is already present in nested children");
			}
		}

		public override void OnSaving(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			// Parent and Application are exclusive: a child item drops its Application, and a root
			// item must have one.
			if (dbRecord.NavigationItemFragment.Parent != Guid.Empty &&
			    dbRecord.NavigationItemFragment.Application.HasValue)
				dbRecord.NavigationItemFragment.Application = null;
			else if (dbRecord.NavigationItemFragment.Parent == Guid.Empty &&
			         !dbRecord.NavigationItemFragment.Application.HasValue)
				throw new PandoraException("ParentOrApplicationMustBeDefined",
					"`Parent` or `Application` must be defined");
			// A Structure needs a Widget, and so do implementation types "D" and "L".
			if (dbRecord.NavigationItemFragment.Structure != Guid.Empty &&
			    dbRecord.NavigationItemFragment.Widget == Guid.Empty)
				throw new PandoraException("StructureIsNotDefined",
					"Widget for Structure is not defined");
			if (new[] { "D", "L" }
				    .Contains(dbRecord.NavigationItemFragment.ImplementationType) &&
			    dbRecord.NavigationItemFragment.Widget == Guid.Empty)
				throw new PandoraException("WidgetIsNotDefined", "Widget is not defined");
			// When a widget is set, the URL and all three controller fields are cleared, so the
			// item does not keep both forms.
			if (dbRecord.NavigationItemFragment.Widget.HasValue &&
			    !string.IsNullOrEmpty(dbRecord.NavigationItemFragment.Url))
			{
				dbRecord.NavigationItemFragment.Url = null;
				dbRecord.ControllerFragment.Controller = null;
				dbRecord.ControllerFragment.ControllerAs = null;
				dbRecord.ControllerFragment.ControllerUrl = null;
			}
			// An explicit Position is kept, and the rest of the method, including the filter cache
			// clear, is skipped.
			if (dbRecord.NavigationItemFragment.Position.HasValue)
				return;
			// The default position is 10 above the highest among siblings with the same parent
			// (Parent IS NULL for roots), or 10 when there are none; e.g. siblings at 10 and 30
			// give 40.
			var maxPosition = _dbProvider.GetUnsecureData("PDRNavigationItemClassBase", "max(Position) as maxPosition",
				dbRecord.NavigationItemFragment.Parent == Guid.Empty
					? "Parent IS NULL"
					: $"Parent='{dbRecord.NavigationItemFragment.Parent}'",
				r =>
				{
					var o = r["maxPosition"];
					return o == DBNull.Value ? 0 : (int)r["maxPosition"];
				}).First();
			dbRecord.NavigationItemFragment.Position = maxPosition + 10;
			DependencyResolver.Get<IDataQueryFilterService>().ClearFiltersCache();
		}

		public override void OnModified(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			base.OnModified(dbRecord, context);
			ClearNavigationCache();
		}

		public override void OnAdded(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			base.OnAdded(dbRecord, context);
			ClearNavigationCache();
		}

		public override void OnRemoved(NavigationItemRecord dbRecord, BehaviorActionContext context)
		{
			base.OnRemoved(dbRecord, context);
			ClearNavigationCache();
		}

		/// <summary>
		/// Runs after every add, modify and remove, so cached navigation does not outlast the
		/// change.
		/// </summary>
		private void ClearNavigationCache()
		{
			var navigationService = DependencyResolver.Get<INavigationService>();
			navigationService.ClearCache();
		}

	}
}
