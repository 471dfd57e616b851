/*
 * Keeps culture records in step with the rest of the system. On add it marks a new culture as the
 * base of its language group when no stored culture shares its first two locale letters. After an
 * add, modify or remove it reloads the culture configuration. After a save or removal it also
 * rebuilds the localisation column set used by data queries.
 */
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer.Transaction;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.Entities;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Behaviors
{
	/// <summary>
	/// The purpose of this behavior is to guess which culture is the main for the language group while importing SolutionBuilder data.  <br />
	/// If there is already a culture for the same language, the new one won't be marked as base for the language group. <br />
	/// </summary>
	public class SystemCultureEntityBehavior : CommonSolutionBuilderBehavior<SystemCultureRecord>
	{
		public SystemCultureEntityBehavior(IDependencyResolver resolver) : base(resolver)
		{
		}

		public override void OnAdding(SystemCultureRecord dbRecord, BehaviorActionContext context)
		{
			base.OnAdding(dbRecord, context);
			// The pending change is read from the adapter's DataSet, and only the first row in the
			// Added state counts. The method does nothing when the table, either column or such a
			// row is missing.
			var ds = dbRecord.Adapter.ToDataSet();
			if (ds.Tables.Contains("SPSSystemCultureClassBase"))
			{
				var table = ds.Tables["SPSSystemCultureClassBase"];
				if (table.Columns.Contains("Locale") && table.Columns.Contains("IsBaseLanguageInGroup"))
				{
					var row = table.Rows.Cast<DataRow>()
						.FirstOrDefault(r => r.RowState == DataRowState.Added);
					if (row == null)
						return;
					var locale = row["Locale"].ToString();
					// Locales shorter than two characters give no group key. E.g. "de-CH" is
					// grouped by "de" and matched against stored locales with LIKE 'de%', with any
					// quote doubled first.
					if (string.IsNullOrEmpty(locale) || locale.Length < 2) return;
					locale = locale.Substring(0, 2);
					var dbProvider = DependencyResolver.Get<IDbProvider>();
					using (
						var queryResult = dbProvider.GetUnsecureData("SPSSystemCultureClassBase", "ID", "Locale LIKE '" + locale.Replace("'", "''") + "%'")
					)
					{
						// Only an empty result sets the flag to 1; otherwise the supplied value is
						// left as it is.
						if (queryResult.Rows.Count == 0)
							row["IsBaseLanguageInGroup"] = 1;
					}
				}
			}
		}

		public override void OnAdded(SystemCultureRecord dbRecord, BehaviorActionContext context)
		{
			base.OnAdded(dbRecord, context);
			ReloadGlobalCultureConfiguration();
		}

		public override void OnModified(SystemCultureRecord dbRecord, BehaviorActionContext context)
		{
			base.OnModified(dbRecord, context);
			ReloadGlobalCultureConfiguration();
		}

		public override void OnRemoved(SystemCultureRecord dbRecord, BehaviorActionContext context)
		{
			base.OnRemoved(dbRecord, context);
			ReloadGlobalCultureConfiguration();
			var dataQueryLocalizationColumnBuilder = DependencyResolver.Get<ILocalizationDataQueryColumnBuilder>();
			dataQueryLocalizationColumnBuilder.RebuildLocalizationQueryColumnSet();
		}

		private void ReloadGlobalCultureConfiguration()
		{
			// A null configuration from the resolver is tolerated, and the reload is then skipped.
			DependencyResolver.Get<ICultureConfuguration>()?.ReloadCultureConfiguration();
		}
		
		public override void OnSaved(SystemCultureRecord dbRecord, BehaviorActionContext context)
		{
			base.OnSaved(dbRecord, context);
			var dataQueryLocalizationColumnBuilder = DependencyResolver.Get<ILocalizationDataQueryColumnBuilder>();
			dataQueryLocalizationColumnBuilder.RebuildLocalizationQueryColumnSet();
		}
	}
}
