/*
 * Provides queue-management operations over the data engine: activity statistics per queue,
 * creation of queue profiles with permission setup for a role, an enable/disable switch for the
 * application, and reading and writing the ownership fields shared by queues and their activities.
 * Plain reads and updates go through IDbProvider using expression strings built here. Profile
 * creation instead uses ObjectBroker inside an SPSTransaction and then runs raw SQL through
 * DirectDbCommand. The two stats methods use the same column list and grouping steps and differ
 * only in the where-expression builder they call; activity type names come from the lazily filled
 * TypeNames cache. GetOwnership and SetOwnership work as a pair: a value that differs across
 * queues comes back null, and a null field is left unchanged on write.
 */
namespace Valnonex.ServiceManager.BizLogic.Services
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Text;
	using Valnonex.Common;
	using Valnonex.Contracts.Common.Security;
	using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
	using Valnonex.Contracts.ServiceManagement.ServiceContracts;
	using Valnonex.Pandora.Contracts;
	using Valnonex.Pandora.Contracts.DataQuery.Filter;
	using Valnonex.Persistence.Contracts;
	using talnerex.SPS.DataLayer;
	using talnerex.SPS.DataLayer.Command;
	using talnerex.SPS.DataLayer.Transaction;

	public class QueueManagementService : IQueueManagementService
	{
		/// <summary>
		/// Row ID of this application in the PDRApplicationClassBase table; GetInfo reads its
		/// Enabled flag and ToggleState writes it.
		/// </summary>
		private const string EQMAppID = "96B8E0EF-A278-EA11-82BC-8C89A584D8DA";
		private const string ApplicationDDName = "PDRApplicationClassBase";
		private const string EnableColumnName = "Enabled";
		private const string MainClassName = "ITSMEQMClassBase";

		/// <summary>
		/// Display expressions are resolved once per instance and placed inside the brackets of the
		/// stats column lists, so a schema change takes effect only for new instances.
		/// </summary>
		private readonly string _commonStateDisplayString;
		private readonly string _queueDisplayString;

		private readonly IDbProvider _dbProvider;
		private readonly IApplicationService _applicationService;
		private readonly INavigationService _navigationService;
		private readonly IAudienceManager _audienceService;
		private readonly IDataQueryFilterService _dataQueryFilterService;
		private readonly IActionService _actionService;
		private readonly IContentWidgetCommonService _widgetCommonService;
		private readonly Valnonex.Pandora.Contracts.ISecurityManager _securityManager;
		private readonly IActivityService _activityService;
		/// <summary>
		/// Filled on first read of TypeNames and then reused for the life of the instance.
		/// </summary>
		private Dictionary<Guid, string> _typesStore;

		public QueueManagementService(
			IDbProvider dbProvider,
			IApplicationService applicationService,
			INavigationService navigationService,
			IAudienceManager audienceService,
			IDataQueryFilterService dataQueryFilterService,
			IActionService actionService,
			IContentWidgetCommonService widgetCommonService,
			Valnonex.Pandora.Contracts.ISecurityManager securityManager,
			IActivityService activityService)
        {
			this._dbProvider = dbProvider;
			this._applicationService = applicationService;
			this._navigationService = navigationService;
			this._audienceService = audienceService;
			this._dataQueryFilterService = dataQueryFilterService;
			this._actionService = actionService;
			this._widgetCommonService = widgetCommonService;
			this._securityManager = securityManager;
			this._activityService = activityService;

			// ClassGetMetaInfo may return null, so each display expression falls back to a fixed
			// column: DisplayString for the state and Name for the queue.
			this._commonStateDisplayString = SPSDataEngineSchemaReader.ClassGetMetaInfo("SPSCommonPickupObjectStatus",
				"DisplayExpression") ?? "DisplayString";
			this._queueDisplayString = SPSDataEngineSchemaReader.ClassGetMetaInfo(MainClassName, "DisplayExpression") ?? "Name";
		}

		/// <summary>
		/// Lazily maps the six activity type IDs to their display names. The first call queries the
		/// database, and later calls return the same dictionary. If the query finds no rows, the
		/// empty dictionary is still kept and is never reloaded.
		/// </summary>
		private Dictionary<Guid, string> TypeNames
		{
			get
			{
				if (this._typesStore == null)
				{
					this._typesStore = new Dictionary<Guid, string>();

					// The six IDs listed here are the same six object types that
					// ProvideAudienceForEQMAgentRole grants full rights on.
					var dataTable = this._dbProvider.GetData("BasicSchemaObjectType", "id as ID, DisplayName as Name", "id in ('13F950A8-F2F8-E611-E182-60E327035D31', '173ADD94-1FF9-E611-E182-60E327035D31', " +
								"'AE98D261-1761-4CDB-8675-9C1947799AD1', '2BD82345-74D9-4FA5-9159-9FD506343CC7', " +
								"'FE098714-AC94-47F1-9724-DF5BAC86B3FB', '036888D0-7E44-4E0B-8572-F53E76D10826')");

					if (dataTable.Rows.Count > 0)
					{
						foreach (DataRow row in dataTable.Rows)
						{
							// The indexer assigns rather than calls Add, so a repeated ID
							// overwrites the earlier name instead of throwing.
							this._typesStore[row.Field<Guid>("ID")] = row.Field<string>("Name");
						}
					}
				}

				return this._typesStore;
			}
		}

		#region Methods
        /// <summary>
        /// Returns activities on active queues that are addressed to the current user's roles or
        /// initiated by the user, with a unit-of-work record newer than the given number of days.
        /// The results are grouped per queue.
        /// </summary>
        public EQMActivityStats PersonalQueuesStatsForPeriod(int days)
        {
            // The aliases set here (Queue, QueueID, ID, CreatedDate, ObjectID, State, TypeId) are
            // the names read from each row below, so the two must change together.
            var plainColumns = "ID as Id, T(SPSCommonClassBase).State[" + this._commonStateDisplayString + "] as State, CreatedDate as CreatedDate, T(SPSCommonClassBase).TypeId as TypeId, Queue[" + this._queueDisplayString + "] as Queue, Queue.ID as QueueID, [Expression-ObjectId] as ObjectID";
			var filter = this.GetPersonalStatsWhereExpression(days);
			var dt = this._dbProvider.GetData("SPSActivityClassBase", plainColumns, filter);
            // Rows are grouped by the queue's display text, not its ID. Two queues with the same
            // display text end up in one ProfileStats, which carries the ID of the first row seen.
            Dictionary<string, ProfileStats> profileStats = new Dictionary<string, ProfileStats>();
            var objects = new Dictionary<string, List<ActivityStats>>();
            // Example: rows (Q1, a), (Q2, b), (Q1, c) give Q1 → [a, c] and Q2 → [b]. The lists are
            // kept in a separate dictionary and attached after the loop.
            foreach (var row in dt.Rows)
            {
                var profile = ((DataRow)row).Field<string>("Queue");
                if (!profileStats.ContainsKey(profile))
                {
                    profileStats[profile] = new ProfileStats()
                    {
                        Id = ((DataRow)row).Field<Guid>("QueueID"),
                        Name = profile,
                        Activities = new List<ActivityStats>()
                    };
                    objects[profile] = new List<ActivityStats>();
                }
                // Each row's TypeId must be one of the IDs loaded by TypeNames; the dictionary
                // indexer throws KeyNotFoundException for any other ID.
                objects[profile].Add(new ActivityStats()
                {
                    Id = ((DataRow)row).Field<Guid>("ID"),
                    CreatedDate = ((DataRow)row).Field<DateTime>("CreatedDate"),
                    ObjectId = ((DataRow)row).Field<Guid>("ObjectID"),
                    State = ((DataRow)row).Field<string>("State"),
                    Type = this.TypeNames[((DataRow)row).Field<Guid>("TypeId")]
                });
            }
            // This replaces the empty Activities list set at creation with the collected list, so
            // every profile in the result has at least one activity.
            foreach (var pair in profileStats)
            {
                pair.Value.Activities = objects[pair.Key];
            }
            // The where expression is rebuilt with the same days value, so the caller gets the
            // exact filter string used for the query.
            var stats = new EQMActivityStats
            {
                Profiles = profileStats.Values,
                WhereExpression = this.GetPersonalStatsWhereExpression(days)
            };
			return stats;
        }

        /// <summary>
        /// Same columns and grouping as PersonalQueuesStatsForPeriod. The only difference is the
        /// filter, which selects activities on queues tied to the current user through the
        /// queue-to-user relation in GetManagementStatsWhereExpression.
        /// </summary>
        public EQMActivityStats ManagementQueuesStatsForPeriod(int days)
        {
            var stats = new EQMActivityStats();
            var plainColumns = "ID as Id, T(SPSCommonClassBase).State[" + this._commonStateDisplayString + "] as State, CreatedDate as CreatedDate, T(SPSCommonClassBase).TypeId as TypeId, Queue[" + this._queueDisplayString + "] as Queue, Queue.ID as QueueID, [Expression-ObjectId] as ObjectID";
			var filter = this.GetManagementStatsWhereExpression(days);
			var dt = this._dbProvider.GetData("SPSActivityClassBase", plainColumns, filter);
            Dictionary<string, ProfileStats> profileStats = new Dictionary<string, ProfileStats>();
            var objects = new Dictionary<string, List<ActivityStats>>();
            foreach (var row in dt.Rows)
            {
                var profile = ((DataRow)row).Field<string>("Queue");
                if (!profileStats.ContainsKey(profile))
                {
                    profileStats[profile] = new ProfileStats()
                    {
                        Id = ((DataRow)row).Field<Guid>("QueueID"),
                        Name = profile,
                        Activities = new List<ActivityStats>()
                    };
                    objects[profile] = new List<ActivityStats>();
                }
                objects[profile].Add(new ActivityStats()
                {
                    Id = ((DataRow)row).Field<Guid>("ID"),
                    CreatedDate = ((DataRow)row).Field<DateTime>("CreatedDate"),
                    ObjectId = ((DataRow)row).Field<Guid>("ObjectID"),
                    State = ((DataRow)row).Field<string>("State"),
                    Type = this.TypeNames[((DataRow)row).Field<Guid>("TypeId")]
                });
            }
            foreach (var pair in profileStats)
            {
                pair.Value.Activities = objects[pair.Key];
            }
            stats.Profiles = profileStats.Values;
            stats.WhereExpression = this.GetManagementStatsWhereExpression(days);
            return stats;
        }

        /// <summary>
        /// Creates a queue object of type ITSMEQMType with a sequential GUID, fills its main class
        /// fields and relations, and saves it. It then grants the profile's role the audiences and
        /// object permissions needed for queue work.
        /// </summary>
        public void CreateEqmProfile(QueueProfile profile)
		{
			using (var transaction = new SPSTransaction())
            {
                var eqmProfileType = SPSDataEngineSchemaReader.TypeGetIDFromName("ITSMEQMType");
                var id = SequentialGuid.NewSqlGuid();
                var newEqmObject = ObjectBroker.CreateObject(eqmProfileType, id);
                var newEqmMain = newEqmObject[MainClassName];
                newEqmMain["Name"] = profile.Name;
                // An empty or null description is stored as DBNull rather than an empty string;
                // the boolean flag is stored as 1 or 0.
                newEqmMain["Description"] = string.IsNullOrEmpty(profile.Description) ? (object)DBNull.Value : profile.Description;
                newEqmMain["NeedApproveOnUnassign"] = profile.NeedApproveOnUnassign ? 1 : 0;
                newEqmMain["OU"] = profile.OU;
                newEqmMain["Location"] = profile.Location;
                newEqmMain["CostCenter"] = profile.CC;
                newEqmMain["Category"] = profile.Category;
                // Each ManagedBy ID becomes its own reference in the ManagedBy relation. An empty
                // collection adds none, and the single Role reference is always added.
                foreach (var ids in profile.ManagedBy)
                {
                    newEqmObject.Related[MainClassName, "ManagedBy"].AddRef(ids);
                }
                newEqmObject.Related[MainClassName, "Role"].AddRef(profile.Role);
                // The object is written within this transaction. The audience and permission setup
                // below runs after the using block ends, in its own transaction.
                newEqmObject.Update(transaction);
            }

			this.ProvideAudienceForEQMAgentRole(profile.Role);
		}

		/// <summary>
		/// Flips the application's Enabled flag and sets four action records to match. Because all
		/// three updates share one UI transaction, the flag and the actions are changed together.
		/// </summary>
		public void ToggleState()
		{
			// The current state is read before the transaction starts. Every value written below
			// is derived from this snapshot.
			var isEnabled = this.GetInfo().Enabled;

			this._dbProvider.RunInUiTransaction(
				() =>
				{
					// Example: when enabled is true, the application is set to 0. The single
					// action below is set to 1, and the three actions after it are set to 0. When
					// enabled is false, each of these values is reversed.
					this._dbProvider.Update(
						ApplicationDDName,
						EnableColumnName,
						$"{(isEnabled ? 0 : 1)} as {EnableColumnName}",
						$"ID='{EQMAppID}'");

					// This action gets the opposite value of the application flag, so it is
					// enabled only while the application is disabled.
					this._dbProvider.Update(
						"PDRActionClassBase",
						EnableColumnName,
						$"{(isEnabled ? 1 : 0)} as {EnableColumnName}",
						"ID='6d9a3610-3a7a-ea11-82bc-8c89a584d8da'");

					this._dbProvider.Update(
						"PDRActionClassBase",
						EnableColumnName,
						$"{(isEnabled ? 0 : 1)} as {EnableColumnName}",
						$"ID IN ('1c1157a5-367a-ea11-82bc-8c89a584d8da', " +
								$"'bd95d487-4d89-ea11-f996-d43d7e57185c', " +
								$"'cb8d6c82-1491-ea11-cca7-0c9d921bfedc')");
				});

			// The application cache is cleared only after the transaction call returns, so later
			// reads see the new Enabled value.
			this._applicationService.ClearCache();
		}

		/// <summary>
		/// Reads only the Enabled column of the application row. If the row is missing, it throws
		/// instead of reporting the application as disabled.
		/// </summary>
		public EQMInfo GetInfo()
		{
			var dataRowCollection = this._dbProvider.GetData(
				ApplicationDDName,
				EnableColumnName,
				$"ID = '{EQMAppID}'").Rows;

			if (dataRowCollection.Count == 0)
			{
				throw new InvalidOperationException($"Cannot read 'Queue Management' application");
			}

			return new EQMInfo
			{
				Enabled = Convert.ToBoolean(dataRowCollection[0][0])
			};
		}

		/// <summary>
		/// Loads the CostCenter, OU and Location of the given queues plus the object IDs of all
		/// their activities. For each of the three fields, it reports one value if the queues agree
		/// and null if they differ.
		/// </summary>
		public QueueOwnership GetOwnership(IEnumerable<Guid> queueObjectIDs)
		{
			// The input is materialized once because the IDs are used in two queries and stored in
			// the result.
			var queueIDs = queueObjectIDs as Guid[] ?? queueObjectIDs.ToArray();

			var queues = this._dbProvider.GetData(
				MainClassName,
				"CostCenter, OU, Location",
				AsqlHelper.BuildInCondition("[Expression-ObjectID]", queueIDs),
				row => new QueueOwnership
				{
					CostCenterID = row.Field<Guid?>("CostCenter"),
					OrgUnitID = row.Field<Guid?>("OU"),
					LocationID = row.Field<Guid?>("Location")
				});

			// Activities are matched through their Queue relation, so ActivityIDs covers every
			// activity on any of the given queues.
			var activityIDs = this._dbProvider.GetData(
				"SPSActivityClassBase",
				"[Expression-ObjectID] AS ObjID",
				AsqlHelper.BuildInCondition("Queue.[Expression-ObjectID]", queueIDs),
				row => row.Field<Guid>("ObjID"));

			var r = new QueueOwnership
			{
				QueueIDs = queueIDs,
				ActivityCount = activityIDs.Length,
				ActivityIDs = activityIDs
			};

			// Keeps the first non-null cost center, then clears it and stops at the first queue
			// whose value differs. Example: [A, A] gives A; [A, B] gives null; [A, null] gives
			// null. A null before any value is skipped, so [null, A] gives A.
			foreach (var queue in queues)
			{
				if (r.CostCenterID == null)
				{
					r.CostCenterID = queue.CostCenterID;
				}

				if (r.CostCenterID != queue.CostCenterID)
				{
					r.CostCenterID = null;
					break;
				}
			}

			// Same agreement rule as the cost center loop, applied to the org unit.
			foreach (var queue in queues)
			{
				if (r.OrgUnitID == null)
				{
					r.OrgUnitID = queue.OrgUnitID;
				}

				if (r.OrgUnitID != queue.OrgUnitID)
				{
					r.OrgUnitID = null;
					break;
				}
			}

			// Same agreement rule again, applied to the location.
			foreach (var queue in queues)
			{
				if (r.LocationID == null)
				{
					r.LocationID = queue.LocationID;
				}

				if (r.LocationID != queue.LocationID)
				{
					r.LocationID = null;
					break;
				}
			}

			return r;
		}

		/// <summary>
		/// Writes only the non-null ownership fields. Each field goes both to the common class of
		/// every activity on the listed queues and to the queues themselves. A field that
		/// GetOwnership returned as null because of mixed values is therefore left unchanged.
		/// </summary>
		public void SetOwnership(QueueOwnership ownership)
		{
			var columns = new List<string>();
			var values = new List<string>();

			// Each non-null field adds one column name and a matching "'guid' AS column" value, in
			// the same position in both lists.
			if (ownership.OrgUnitID != null)
			{
				var guid = ownership.OrgUnitID.GetValueOrDefault();
				columns.Add("OU");
				values.Add($"'{guid}' AS OU");
			}

			if (ownership.CostCenterID != null)
			{
				var guid = ownership.CostCenterID.GetValueOrDefault();
				columns.Add("CostCenter");
				values.Add($"'{guid}' AS CostCenter");
			}

			if (ownership.LocationID != null)
			{
				var guid = ownership.LocationID.GetValueOrDefault();
				columns.Add("Location");
				values.Add($"'{guid}' AS Location");
			}

			// Example: with OrgUnitID and LocationID set, the columns become "OU,Location" and the
			// values "'g1' AS OU,'g2' AS Location".
			var mergeColumns = string.Join(",", columns);
			var mergeValues = string.Join(",", values);

			// Activities are reached through SPSCommonClassBase by following their Queue relation
			// to the listed queue object IDs.
			this._dbProvider.Update(
				"SPSCommonClassBase",
				mergeColumns,
				mergeValues,
				AsqlHelper.BuildInCondition("T(SPSActivityClassBase).Queue.[Expression-ObjectID]",
				ownership.QueueIDs));

			// The queue records receive the same column and value lists as their activities, so
			// both stay aligned.
			this._dbProvider.Update(MainClassName, mergeColumns, mergeValues, AsqlHelper.BuildInCondition("[Expression-ObjectID]", ownership.QueueIDs));
		}

		/// <summary>
		/// Passes the call through to the activity service unchanged.
		/// </summary>
		public void UpdateQueueProfile(ActivityQueueInfo info)
		{
			this._activityService.UpdateQueueProfile(info);
		}
		#endregion


		/// <summary>
		/// Gives the role access to every audience in the table below and sets its object-level
		/// permissions. It then clears each cache that depends on audiences, filters, actions,
		/// navigation, widgets or role security, so the change is visible without a restart.
		/// </summary>
		private void ProvideAudienceForEQMAgentRole(Guid role)
		{
			// Each pair holds an audience ID written into SQL (Item1) and a GUID passed to the
			// audience cache eviction (Item2). The two must stay together when entries are added
			// or removed.
			var audienceRolePairs = new[]
			{
				Tuple.Create("15738796-5679-EA11-82BC-8C89A584D8DA", new Guid("CBFB7497-E8B1-C14D-A956-08D7DB7A55B5")),
				Tuple.Create("7EF3C90C-C783-EA11-CCA7-0C9D921BFEDC", new Guid("9B05FA84-268D-CC31-5567-08D7E5EAC09D")),
				Tuple.Create("2925683B-A878-EA11-82BC-8C89A584D8DA", new Guid("2F311CE0-4AD0-C75F-8325-08D7DACBE36F")),
				Tuple.Create("6F5B021C-C683-EA11-CCA7-0C9D921BFEDC", new Guid("C4EC9EF9-77EB-C1B4-7B51-08D7E5E8C5D9")),
				Tuple.Create("86A0A228-CF83-EA11-CCA7-0C9D921BFEDC", new Guid("81603EBD-2F94-C33F-FDA9-08D7E5F2FCC1")),
				Tuple.Create("D38725DD-5679-EA11-82BC-8C89A584D8DA", new Guid("3A56A018-F0B7-C7AD-55E6-08D7DB7AB1D2")),
				Tuple.Create("B45271B2-5679-EA11-82BC-8C89A584D8DA", new Guid("6D9576E3-AEAB-CB34-86B2-08D7DB7A817F")),
				Tuple.Create("EC83E1C9-5679-EA11-82BC-8C89A584D8DA", new Guid("2D7EF79C-751E-C370-D706-08D7DB7A98E5")),
				Tuple.Create("E9EEC8B1-1C84-EA11-CCA7-0C9D921BFEDC", new Guid("173BABB6-37B4-C0DB-DBA4-08D7E640969D")),
				Tuple.Create("68FD55D2-2084-EA11-CCA7-0C9D921BFEDC", new Guid("0238002E-6BFE-C4B5-224A-08D7E644B72C")),
				Tuple.Create("765EDD8A-2284-EA11-CCA7-0C9D921BFEDC", new Guid("1C93AF7A-FB60-CD72-86EA-08D7E646748D")),
				Tuple.Create("5B314341-2484-EA11-CCA7-0C9D921BFEDC", new Guid("70DFA250-0E36-CDEF-9E96-08D7E6482A7E")),
				Tuple.Create("4B89C545-2184-EA11-CCA7-0C9D921BFEDC", new Guid("24D63A5D-202A-C4A2-07B2-08D7E6452AD8")),
				Tuple.Create("48A6F880-2084-EA11-CCA7-0C9D921BFEDC", new Guid("1030EE84-00C4-CA95-B2F3-08D7E6446941")),
				Tuple.Create("408FFA75-2284-EA11-CCA7-0C9D921BFEDC", new Guid("45CF1F2D-9ABE-CF4B-70DE-08D7E6465B65")),
				Tuple.Create("77D92005-2384-EA11-CCA7-0C9D921BFEDC", new Guid("C3D8E84B-7A3C-CA8E-E59A-08D7E646EDAB")),
				Tuple.Create("F18AD767-1D84-EA11-CCA7-0C9D921BFEDC", new Guid("8DE445AC-DF40-C98D-7B52-08D7E641507E")),
				Tuple.Create("DD18BDAF-1F84-EA11-CCA7-0C9D921BFEDC", new Guid("5CE62143-41B0-CE7A-5AC3-08D7E64399D9")),
				Tuple.Create("2E7B63FE-1E84-EA11-CCA7-0C9D921BFEDC", new Guid("A3C2FAD1-C4C9-CA1F-9B9B-08D7E642E33B")),
				Tuple.Create("58ECA7B3-2084-EA11-CCA7-0C9D921BFEDC", new Guid("F0E4172A-0501-CD03-B8AA-08D7E6449CBF")),
				Tuple.Create("53776A2E-2284-EA11-CCA7-0C9D921BFEDC", new Guid("C3F7B7A3-4DC4-C00A-2AE6-08D7E6461826")),
				Tuple.Create("41FF37D3-2384-EA11-CCA7-0C9D921BFEDC", new Guid("3531C222-3020-C9B8-058C-08D7E647BD8F")),
				Tuple.Create("5C9B39A0-2384-EA11-CCA7-0C9D921BFEDC", new Guid("96C2723A-DACB-C367-8D56-08D7E647862D")),
				Tuple.Create("DE7D5903-2284-EA11-CCA7-0C9D921BFEDC", new Guid("95D48E73-5B2F-CD1C-A732-08D7E645E82D")),
				Tuple.Create("CE15C1B8-1E84-EA11-CCA7-0C9D921BFEDC", new Guid("3D213996-26FB-C6E2-875D-08D7E642A02E")),
				Tuple.Create("C0FE4E48-2084-EA11-CCA7-0C9D921BFEDC", new Guid("8E188D2A-FDCB-CFA2-3C41-08D7E6442F10")),
				Tuple.Create("692E7844-1E84-EA11-CCA7-0C9D921BFEDC", new Guid("F0165BF1-B04D-C3C1-DE9B-08D7E6422C2A")),
				Tuple.Create("760316D3-2E85-EA11-87BC-8C89A584D8DA", new Guid("FF7FC209-ED11-CC30-669A-08D7E752BB02")),
				Tuple.Create("620316D3-2E85-EA11-87BC-8C89A584D8DA", new Guid("7F52123A-B932-C81B-96EA-08D7E752BADF")),
				Tuple.Create("3E659162-E084-EA11-87BC-8C89A584D8DA", new Guid("997D535D-1DF9-C6B6-9186-08D7E7044A97")),
				Tuple.Create("50659162-E084-EA11-87BC-8C89A584D8DA", new Guid("E310F2D3-BCC1-C639-A15E-08D7E7044A99")),
				Tuple.Create("26659162-E084-EA11-87BC-8C89A584D8DA", new Guid("89606B1B-FF5D-CAB9-A91D-08D7E7044A76")),
				Tuple.Create("c395ce39-9358-e611-119c-8000600fe800", new Guid("C395CE39-9358-E611-119C-8000600FE800")),
				Tuple.Create("7e561742-ef6d-e611-1b9c-d850e6420719", new Guid("7E561742-EF6D-E611-1B9C-D850E6420719")),
				Tuple.Create("9d41609f-aa75-e611-1f9c-d850e6420719", new Guid("9D41609F-AA75-E611-1F9C-D850E6420719")),
				Tuple.Create("19E9D93D-5AFF-E611-B793-D43D7E57185C", new Guid("99912400-5E96-C50F-9A1B-08D4617DC22D")),
				Tuple.Create("2BC22E73-1F03-E711-E382-60E327035D31", new Guid("BE4CEEF2-AADF-CA41-A130-08D46543427A")),
				Tuple.Create("57FCDD08-52FF-E611-B793-D43D7E57185C", new Guid("E54BAB9F-0A7B-CE2A-CA48-08D46175796F")),
				Tuple.Create("1F8372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("5F0699BC-E4D6-E511-9B82-60E327035D31")),
				Tuple.Create("BB691000-EDBC-E811-689C-8C89A584D876", new Guid("77311856-01AF-C6C6-AB3A-08D61F10C905")),
				Tuple.Create("0D09E81A-EDBC-E811-689C-8C89A584D876", new Guid("089D6023-5E98-C6FE-B921-08D61F10EA30")),
				Tuple.Create("7233350E-F562-E611-C480-005056AF2BD5", new Guid("7742F09C-87FE-C955-1047-08D3C518C217")),
				Tuple.Create("1E8372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("51BB3283-7BD1-E511-9A82-60E327035D31")),
				Tuple.Create("444635F2-ED6D-E611-1B9C-D850E6420719", new Guid("0BE18FA2-FED6-C478-5D7F-08D3D011829D")),
				Tuple.Create("C20998F4-5585-E611-9C07-8C89A56499CA", new Guid("0B8D810C-4C10-C998-5A25-08D3B9FBBB66")),
				Tuple.Create("153ECA01-AD75-E611-1F9C-D850E6420719", new Guid("967965FF-08E6-C86F-10D4-08D3D7D0B286")),
				Tuple.Create("288372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("90396C45-4A1B-E611-D99B-7824AF9B4C8C")),
				Tuple.Create("278372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("5864EEF3-5B13-E611-D79B-7824AF9B4C8C")),
				Tuple.Create("2A8372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("B3A2724D-4A1B-E611-D99B-7824AF9B4C8C")),
				Tuple.Create("298372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("91A2724D-4A1B-E611-D99B-7824AF9B4C8C")),
				Tuple.Create("1F4B3D02-F35E-E611-C480-005056AF2BD5", new Guid("CE5EC5F8-A496-CCF9-26CB-08D3C116C91E")),
				Tuple.Create("218372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("580B9B8E-91D8-E511-9B82-60E327035D31")),
				Tuple.Create("268372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("E2B50B41-35DA-E511-9B82-60E327035D31")),
				Tuple.Create("56DF4001-E78A-E611-239C-D850E6420719", new Guid("8FFF4CF1-75C6-C377-9BFA-08D3ED0A9D64")),
				Tuple.Create("228372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("9E3092BD-5ED9-E511-9B82-60E327035D31")),
				Tuple.Create("178372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("F27487AC-56A0-C9A5-1D95-08D38B949937")),
				Tuple.Create("2C8372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("6C5A9787-38DA-E511-7D82-8C89A584D876")),
				Tuple.Create("2F8372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("87FF2FCF-B41D-E611-CDA3-D43D7E57185C")),
				Tuple.Create("208372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("7DF1252B-CDD7-E511-9B82-60E327035D31")),
				Tuple.Create("258372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("18120902-FDD9-E511-9B82-60E327035D31")),
				Tuple.Create("E13E1862-20E2-E611-349C-D850E6420719", new Guid("C579A5E9-3E8D-C6F8-4B80-08D444436A4F")),
				Tuple.Create("328372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("4C84757E-801B-E611-069C-D850E6420719")),
				Tuple.Create("D45D9132-0604-E711-E582-60E327035D31", new Guid("64FE5C13-3FB8-C3ED-2E46-08D46628FAC9")),
				Tuple.Create("70DF02F6-F05E-E611-199C-D850E6420719", new Guid("6F78D2BA-A047-C2ED-FCC6-08D3C113E7E3")),
				Tuple.Create("CD8D6C82-1491-EA11-CCA7-0C9D921BFEDC", new Guid("8E935D35-AD6A-C1AE-19D1-08D7F3335AB6")),
				Tuple.Create("188372CD-0CBB-E611-80D0-0050569B7BB0", new Guid("CF934956-09B9-C7F5-DF1D-08D38EC62C43")),
				Tuple.Create("6E401599-7B60-E911-0E9D-8C89A5649695", new Guid("12B88CAA-97A4-CD00-74BF-08D6C29F2510")),
				Tuple.Create("799c1233-b772-f011-0d99-a0d365f8a6f5", new Guid("ea21d54e-2c2f-cdf3-b373-08ddd4dacfc3")),
				Tuple.Create("2dae80de-fc71-f011-0b99-a0d365f8a6f5", new Guid("e7dd8ad5-a4f1-c356-dcf2-08ddd4208636")),
				Tuple.Create("e1eb3720-fd71-f011-0b99-a0d365f8a6f5", new Guid("6b2dcbd1-e736-c3d4-e39f-08ddd420c576")),
			};

			// Builds one EXECUTE statement per audience, each with a freshly generated record ID
			// and the same role.
			var audienceSyncStartegy = new StringBuilder();
			foreach (var audienceID in audienceRolePairs.Select(t => t.Item1).ToArray())
			{
				audienceSyncStartegy.Append(
					$"\nEXECUTE usp_AddAudiencePermissions @id = '{Guid.NewGuid()}', @audienceId = '{audienceID}', @roleId = '{role}';");
			}

			// Resolves the role's object ID in SQL first, then grants full rights on six types and
			// read-only rights on two more. The six full-rights IDs match the set loaded by
			// TypeNames.
			var script = $"declare @roleObjectId as uniqueidentifier = (select UsedInTypeSPSSecurityTypeRole from SPSSecurityClassRole where Id = '{role}');" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, 'ae98d261-1761-4cdb-8675-9c1947799ad1', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, '173add94-1ff9-e611-e182-60e327035d31', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, '2bd82345-74d9-4fa5-9159-9fd506343cc7', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, '13f950a8-f2f8-e611-e182-60e327035d31', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, '036888d0-7e44-4e0b-8572-f53e76d10826', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, 'fe098714-ac94-47f1-9724-df5bac86b3fb', @Read = 1, @Write = 1, @Insert = 1, @Delete = 1;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, 'af435992-a278-ea11-82bc-8c89a584d8da', @Read = 1, @Write = 0, @Insert = 0, @Delete = 0;" +
						  "EXEC usp_PLSC_UpdatePermissions 'O', @roleObjectId, 'f64d3d1d-e2ab-4a43-a453-52caff9b0ccd', @Read = 1, @Write = 0, @Insert = 0, @Delete = 0;";

            // Both batches run while this SPSTransaction is open: the audience statements first,
            // then the permission script.
            using (var t = new SPSTransaction())
            {
				DirectDbCommand.ExecuteNonQuery(audienceSyncStartegy.ToString());
				DirectDbCommand.ExecuteNonQuery(script);
			}

			// The Item2 values are evicted from the audience cache, not the Item1 strings used in
			// the SQL above.
			this._audienceService.RemoveObjectsFromCache(audienceRolePairs.Select(t => t.Item2).ToArray());
			this._dataQueryFilterService.ClearFiltersCache();
			this._actionService.ClearCache();
			this._navigationService.ClearCache();
			this._widgetCommonService.ClearWidgetsCache();
			// Role security is reset last, after all other caches have been cleared.
			this._securityManager.ResetRoleSecurity(role, false);
		}

		/// <summary>
		/// Combines three conditions with "and": the queue status check, addressing to one of the
		/// current user's roles or initiation by that user, and a recent unit-of-work record for
		/// the same object.
		/// </summary>
		private string GetPersonalStatsWhereExpression(int days)
		{
			const string queueCondition = "Queue.Status = 10";
			const string addressedCondition = "(ID in  SUBQUERY([SchemaRelation-SPSSecurityClassRole2SPSUserClassBase] as roles, roles.=members.=T(SPSScRoleClassBase).=AddressedActivities.=ID, roles.MemberOf = CurrentUserId()) or Initiator = CurrentUserId())";
			// Example: days = 7 yields "DateAdd(day, -7, getdate())", which keeps objects with a
			// unit-of-work entry created in the last seven days.
			var periodCondition = $"EXISTS(SUBQUERY(SPSActivityClassUnitOfWork as J, J.ID, J.[Expression-ObjectID] = base.[Expression-ObjectID] and j.CreatedDate > DateAdd(day, -{days}, getdate())))";
			return queueCondition + " and " + addressedCondition + " and " + periodCondition;
		}

		/// <summary>
		/// Shares the status and period conditions with the personal filter but swaps addressing
		/// for queue membership in a subquery over the queue-to-user relation filtered on
		/// CurrentUserId().
		/// </summary>
		private string GetManagementStatsWhereExpression(int days)
		{
			const string queueCondition = "Queue.Status = 10";
			// The bracketed filter applies to the Queue relation of each activity, keeping only
			// activities whose queue ID is returned by the subquery.
			const string managedCondition = "Queue[id in (subquery([SchemaRelation-ITSMEQMClassBase2SPSUserClassBase0] as S, S.ManagedBy, S.ManageQueue = CurrentUserId()))]";
			var periodCondition = $"EXISTS(SUBQUERY(SPSActivityClassUnitOfWork as J, J.ID, J.[Expression-ObjectID] = base.[Expression-ObjectID] and j.CreatedDate > DateAdd(day, -{days}, getdate())))";
			return queueCondition + " and " + managedCondition + " and " + periodCondition;
		}
    }
}
