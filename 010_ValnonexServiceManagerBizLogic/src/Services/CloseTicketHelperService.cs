/*
 * Gathers the defaults that closing incidents, problems, tasks and changes starts from, and offers
 * a few lookups and a bulk incident close. Each Get…InitInfo method turns the input IDs into an
 * array and asks GetActivityData for one merged ActivityData, choosing which parts with
 * ActivityDataTypes flags. It then adds attached users, announcements, categories, attachments and
 * the affected asset or service. GetActivityData runs one query for the tickets, appends rows for
 * related tasks, approvals and open child tickets, and folds all rows into one value. Where
 * several tickets disagree on a single value such as category, error type or solution, the result
 * falls back to a default or empty value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Html;
using Valnonex.Contracts.Platform.Journal;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.ServiceContracts;
using Valnonex.ServiceManager.BizLogic.Utility;
using talnerex.ServiceManager.Common.DataContracts;
using talnerex.SPS.Config;
using talnerex.SPS.Contracts;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using talnerex.SPS.Contracts.ServiceManager.ServiceContracts;
using talnerex.SPS.DatabaseFileStorage;
using talnerex.SPS.DataLayer;
using talnerex.SPS.Security;
using Valnonex.BizLogic.Common.Journal;

namespace Valnonex.ServiceManager.BizLogic.Services
{
	/// <summary>
	/// Holds two injected services. The common activity service is used only to find auto-closed
	/// tickets of tasks, and the incident service only to close incidents; everything else queries
	/// the data layer directly through static helpers.
	/// </summary>
	public class CloseTicketHelperService : ICloseTicketHelperService
	{
		/// <summary>
		/// Bit flags that pick which parts GetActivityData fills; callers OR them together.
		/// RelatedTasks and RelatedApprovals only add query rows, and those rows are grouped by
		/// type only when RelatedActivities is also set.
		/// </summary>
		[Flags]
		private enum ActivityDataTypes
		{
			Initiators           = 1,
			NotifyUsers          = 1 << 1,
			Solution             = 1 << 2,
			CloseRelatedValues   = 1 << 3,
			RelatedActivities    = 1 << 4,
			RelatedTasks         = 1 << 5,
			RelatedApprovals     = 1 << 6,
			/// <summary>
			/// Seven low bits set, value 127, so every flag above is included.
			/// </summary>
			All                  = 0b1111111
		}

		/// <summary>
		/// Merged result of GetActivityData over all requested tickets. Array fields stay null when
		/// nothing was found, and the boolean fields start true and are only ever switched off.
		/// </summary>
		private struct ActivityData
		{
			public Guid[] InitiatorIDs;
			public bool SendMailToUser;
			public bool SendMailToAttachedUsers;
			public string SolutionHtml;
			public string SolutionText;
			public bool CloseRelatedIncidents;
			public bool CloseRelatedProblems;
			public Guid[] RelatedApprovalIds;
			public Guid[] RelatedTaskIds;
			public Guid[] RelatedIncidentIds;
			public Guid[] RelatedProblemIds;
			/// <summary>
			/// Ticket numbers of requested rows without an initiator, in first-seen order and
			/// without duplicates.
			/// </summary>
			public string[] IncidentsNoInitiator;

			/// <summary>
			/// Prefers the HTML solution and falls back to plain text when the HTML is null or
			/// empty.
			/// </summary>
			public string Solution => string.IsNullOrEmpty(SolutionHtml) ? SolutionText : SolutionHtml;
		}

		private readonly talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ICommonActivityService _commonService;
	    private readonly Valnonex.Contracts.ServiceManagement.ServiceContracts.ISvmIncidentService _svmIncidentService;
		public CloseTicketHelperService(talnerex.SPS.Contracts.ServiceManager.ServiceContracts.ICommonActivityService commonService, Valnonex.Contracts.ServiceManagement.ServiceContracts.ISvmIncidentService svmIncidentService)
		{
			_commonService = commonService;
		    _svmIncidentService = svmIncidentService;
		}

		/// <summary>
		/// Read from the global configuration singleton on each access and not stored in this
		/// class.
		/// </summary>
		private static talnerex.SPS.Utility.GlobalConfiguration.ServiceDeskConfigurationAttributes ServiceDeskGlobalSettings =>
			talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ServiceDeskConfiguration;

	    /// <summary>
	    /// Builds the incident close defaults inside one SpsBizLogicSecurityContext. A blank
	    /// ticketType uses the incident type; otherwise the type ID is looked up by name and used
	    /// to pick solution rows and the attachment folder.
	    /// </summary>
	    public CloseIncidentInitInfo GetInitInfo(IEnumerable<Guid> objectIds, string ticketType = null)
		{
			using (new SpsBizLogicSecurityContext())
			{
				var objIdsArray = objectIds.ToArray();
				var incidentTypeID = string.IsNullOrWhiteSpace(ticketType)
					                     ? SVMConst.IncidentTypeId
					                     : SPSDataEngineSchemaReader.TypeGetIDFromName(ticketType);

				// Merges initiators, notify flags, solution, close-related flags and related
				// activities in one pass; RelatedTasks and RelatedApprovals are left out, so no
				// task or approval rows are appended.
				var activityData = GetActivityData(objIdsArray, ActivityDataTypes.Initiators | ActivityDataTypes.NotifyUsers |
				                                                ActivityDataTypes.Solution |
				                                                ActivityDataTypes.CloseRelatedValues |
				                                                ActivityDataTypes.RelatedActivities, incidentTypeID);

				var retireAnnouncements = GetAnnouncements(objIdsArray);

				var attachedUsers = GetAttachedUsers(objIdsArray.ToList(), false);

				// First value: whether any major incident's affected service has a non-empty
				// UsedInTypeSPSArticleTypeService; second: whether the communication message
				// option shows.
				var (serviceHealthStatusValue, communicationMessageVisible) = IncidentRelatedVisible(objIdsArray);
				// TicketCategory reads service request categories only for that exact type name;
				// any other value, null included, reads incident categories. Attachment IDs are
				// listed only for a single ticket and stay null for a multiple selection.
				// RetireAnnouncements takes only the keys of the object-to-type map.
				var initInfo = new CloseIncidentInitInfo
				{
					AttachedUserIds = attachedUsers,
					CloseRelatedIncidents = activityData.CloseRelatedIncidents,
					NotifyAttachedUsers = activityData.SendMailToAttachedUsers,
					NotifyRelatedUsers = activityData.SendMailToUser,
					ErrorType = GetIncidentErrorType(objIdsArray),
					TicketCategory = ticketType == "SPSActivityTypeServiceRequest" ? GetServiceRequestTicketCategory(objIdsArray): GetIncidentsTicketCategory(objIdsArray),
					AttachmentFileIDs = objIdsArray.Length == 1 ? GetActivityAttachmentIDs(objIdsArray[0], incidentTypeID) : null,
					SolutionHtml = activityData.Solution,
					InitiatorIds = activityData.InitiatorIDs,
					RetireAnnouncementChecked = false,
					RetireAnnouncements = retireAnnouncements.Select(a => a.Key).ToArray(),
					RelatedIncidents = activityData.RelatedIncidentIds,
					IncidentsNoInitiator = activityData.IncidentsNoInitiator,
					CommunicationMessageVisible = communicationMessageVisible,
					ChangeAffectedServiceHealthStatus = serviceHealthStatusValue
				};

				// Yields an AffectedByIncident only when every ticket gives an equal value under
				// the type's default equality; otherwise, or for an empty list, null. Empty GUIDs
				// inside it are not copied, so the init info keeps its own values for those.
				var affectedAssetAndService = GetAffectedAssetAndService(objIdsArray);
				if (affectedAssetAndService != null)
				{
					if (affectedAssetAndService.AssetId != Guid.Empty)
					{
						initInfo.AffectedAssetId = affectedAssetAndService.AssetId;
					}

					if (affectedAssetAndService.ServiceId != Guid.Empty)
					{
						initInfo.AffectedServiceId = affectedAssetAndService.ServiceId;
					}
				}

				return initInfo;
			}
		}

		/// <summary>
		/// Problem variant of GetInitInfo with the problem type fixed. It reads the affected asset
		/// and service from the open related incidents and service requests, not from the problems
		/// themselves.
		/// </summary>
		public CloseProblemInitInfo GetProblemInitInfo(IEnumerable<Guid> objectIds)
		{
			var objIdsArray = objectIds.ToArray();
			var activityData = GetActivityData(objIdsArray, ActivityDataTypes.Initiators | ActivityDataTypes.NotifyUsers |
			                                                ActivityDataTypes.Solution |
			                                                ActivityDataTypes.CloseRelatedValues |
			                                                ActivityDataTypes.RelatedActivities, SVMConst.ProblemTypeId);

			var retireAnnouncements = GetAnnouncements(objIdsArray);
			var attachedUsers = GetAttachedUsers(objIdsArray.ToList(), false);

			// IsRelatedIncidents is true only for a non-null, non-empty list, since null?.Length >
			// 0 evaluates to false. RelatedIncidentCategory is the shared category of those
			// related tickets, or an empty GUID when they differ or none exist.
			var initInfo = new CloseProblemInitInfo
			{
				AttachedUserIds = attachedUsers,
				NotifyAttachedUsers = activityData.SendMailToAttachedUsers,
				NotifyRelatedUsers = activityData.SendMailToUser,
				ErrorType = GetIncidentErrorType(objIdsArray),
				TicketCategory = GetProblemsTicketCategory(objIdsArray),
				RelatedIncidentCategory = GetTicketCategory(activityData.RelatedIncidentIds),
				CloseRelatedIncidents = activityData.CloseRelatedIncidents,
				RelatedIncidents = activityData.RelatedIncidentIds,
				IsRelatedIncidents = activityData.RelatedIncidentIds?.Length > 0,
				SolutionHtml = activityData.Solution,
				InitiatorIds = activityData.InitiatorIDs,
				RetireAnnouncementChecked = false,
				RetireAnnouncements = retireAnnouncements.Select(a => a.Key).ToArray(),
				AttachmentFileIDs = objIdsArray.Length == 1 ? GetActivityAttachmentIDs(objIdsArray[0], SVMConst.ProblemTypeId) : null,
			};

			// Skips the affected lookup when no related incidents were found; otherwise the asset
			// and service shared by those incidents are prefilled.
			if (activityData.RelatedIncidentIds?.Length > 0)
			{
				var affectedAssetAndService = GetAffectedAssetAndService(activityData.RelatedIncidentIds);
				if (affectedAssetAndService != null)
				{
					if (affectedAssetAndService.AssetId != Guid.Empty)
					{
						initInfo.IncidentsAffectedAssetId = affectedAssetAndService.AssetId;
					}

					if (affectedAssetAndService.ServiceId != Guid.Empty)
					{
						initInfo.IncidentsAffectedServiceId = affectedAssetAndService.ServiceId;
					}
				}
			}

			return initInfo;
		}

		/// <summary>
		/// Task variant: only initiators, notify flags and solution are merged, so no related rows
		/// are queried. In their place the common service reports, per task, which tickets are
		/// auto-closed.
		/// </summary>
		public CloseTaskInitInfo GetTaskInitInfo(IEnumerable<Guid> objectIds)
		{
			var objIdsArray = objectIds.ToArray();
			var activityData = GetActivityData(objIdsArray, ActivityDataTypes.Initiators | ActivityDataTypes.NotifyUsers | ActivityDataTypes.Solution, SVMConst.TaskTypeId);

			var attachedUsers = GetAttachedUsers(objIdsArray.ToList(), false);

			var autoClosedTickets = objIdsArray.SelectMany(objId => _commonService.GetAutoClosedTickets(new ObjectDescriptor(objId, SVMConst.TaskTypeId))).ToArray();

			// Groups auto-closed tickets by type ID, keeping the order returned and any duplicates
			// across tasks. Example: results (incident X), (change Y), (incident Z) give incident
			// → [X, Z] and change → [Y], so AutoClosedProblemObjIDs stays null.
			IDictionary<Guid, Queue<Guid>> autoClosedTicketsByType = new Dictionary<Guid, Queue<Guid>>();
			foreach (var autoClosedTicket in autoClosedTickets)
			{
				if (!autoClosedTicketsByType.ContainsKey(autoClosedTicket.TypeID))
				{
					autoClosedTicketsByType.Add(autoClosedTicket.TypeID, new Queue<Guid>());
				}
				autoClosedTicketsByType[autoClosedTicket.TypeID].Enqueue(autoClosedTicket.ObjectID);
			}

			var initInfo = new CloseTaskInitInfo
			{
				AttachedUserIds = attachedUsers,
				NotifyAttachedUsers = activityData.SendMailToAttachedUsers,
				NotifyRelatedUsers = activityData.SendMailToUser,
				TicketCategory = GetTasksTicketCategory(objIdsArray),
				SolutionHtml = activityData.Solution,
				InitiatorIds = activityData.InitiatorIDs,
				AutoClosedIncidentObjIDs = autoClosedTicketsByType.ContainsKey(SVMConst.IncidentTypeId) ? autoClosedTicketsByType[SVMConst.IncidentTypeId].ToArray(): null,
				AutoClosedProblemObjIDs = autoClosedTicketsByType.ContainsKey(SVMConst.ProblemTypeId) ? autoClosedTicketsByType[SVMConst.ProblemTypeId].ToArray() : null,
				AutoClosedChangeObjIDs = autoClosedTicketsByType.ContainsKey(SVMConst.ChangeRequestTypeId) ? autoClosedTicketsByType[SVMConst.ChangeRequestTypeId].ToArray() : null,
				AttachmentFileIDs = objIdsArray.Length == 1 ? GetActivityAttachmentIDs(objIdsArray[0], SVMConst.TaskTypeId) : null,
			};

			return initInfo;
		}

		/// <summary>
		/// Change variant: requests every ActivityDataTypes flag, so open related tasks and
		/// approvals are appended to the query and returned next to related incidents and problems.
		/// </summary>
		public CloseChangeInitInfo GetChangeInitInfo(IEnumerable<Guid> objectIds)
		{
			var objIdsArray = objectIds.ToArray();
			var activityData = GetActivityData(objIdsArray, ActivityDataTypes.All, SVMConst.ChangeRequestTypeId);

			var retireAnnouncements = GetAnnouncements(objIdsArray);

			var attachedUsers = GetAttachedUsers(objIdsArray.ToList(), false);

			// Uses the change rules, where any change visible in the availability center counts
			// and no major flag is needed.
			var (serviceHealthStatusValue, communicationMessageVisible) = ChangeRelatedVisible(objIdsArray);

			var closeInitInfo = new CloseChangeInitInfo
			{
				AttachedUserIds = attachedUsers,
				NotifyAttachedUsers = activityData.SendMailToAttachedUsers,
				NotifyRelatedUsers = activityData.SendMailToUser,
				TicketCategory = GetChangesTicketCategory(objIdsArray),
				RelatedApprovals = activityData.RelatedApprovalIds,
				RelatedTasks = activityData.RelatedTaskIds,
				RelatedProblemCategory = GetProblemsTicketCategory(activityData.RelatedProblemIds),
				RelatedIncidentCategory = GetTicketCategory(activityData.RelatedIncidentIds),
				SolutionHtml = activityData.Solution,
				InitiatorIds = activityData.InitiatorIDs,
				CloseRelatedIncidents = activityData.CloseRelatedIncidents,
				CloseRelatedProblems = activityData.CloseRelatedProblems,
				RelatedIncidents = activityData.RelatedIncidentIds,
				IsRelatedIncidents = activityData.RelatedIncidentIds?.Length > 0,
				RelatedProblems = activityData.RelatedProblemIds,
				IsRelatedProblems = activityData.RelatedProblemIds?.Length > 0,
				RetireAnnouncementChecked = false,
				RetireAnnouncements = retireAnnouncements.Select(a => a.Key).ToArray(),
				AttachmentFileIDs = objIdsArray.Length == 1 ? GetActivityAttachmentIDs(objIdsArray[0], SVMConst.ChangeRequestTypeId) : null,
				CommunicationMessageVisible = communicationMessageVisible,
				SetAffectedServiceHealthStatus = serviceHealthStatusValue
			};

			return closeInitInfo;
		}

		/// <summary>
		/// Lists the files in the storage folder derived from the activity's type and object ID and
		/// returns their file GUIDs in listing order.
		/// </summary>
		private static Guid[] GetActivityAttachmentIDs(Guid activityObjID, Guid activityTypeID)
		{
			var storageService = new talnerex.SPS.DatabaseFileStorage.StorageService();
			var files = storageService.ListFiles(talnerex.SPS.DatabaseFileStorage.StorageService.GetFolderName(activityTypeID, activityObjID)).ToArray();

			return Array.ConvertAll(files, file => file.FileGuid);
		}

		/// <summary>
		/// Loads the requested tickets and, depending on the flags, related rows into one
		/// DataTable, then folds every row into one ActivityData. Rows whose ObjectID is in the
		/// input are the tickets themselves; any other row is a related activity. Without
		/// activityTypeId the type of the first ID is used, which decides which rows add to the
		/// solution. An empty input returns the defaults at once, with no query.
		/// </summary>
		private static ActivityData GetActivityData(IEnumerable<Guid> objectIds, ActivityDataTypes activityDataType, Guid? activityTypeId = null)
		{
			// Starting true lets each flag act as an AND across tickets: one disagreeing row turns
			// it off for good.
			var activityData = new ActivityData
			{
				SendMailToUser = true,
				SendMailToAttachedUsers = true,
				CloseRelatedIncidents = true,
				CloseRelatedProblems = true,
			};

			// Avoids enumerating twice when the caller already passed a list or an array, since
			// Guid[] implements IList<Guid>.
			var objIds = (objectIds as IList<Guid>) ?? objectIds.ToList();

			if (objIds.Count == 0)
				return activityData;

			if (!activityTypeId.HasValue)
			{
				var first = objIds[0];
				activityTypeId = DataHelper.GetTypeId(first);
			}

			// The base table holds the requested tickets; later queries are merged in through
			// AppendRows, which skips IDs already present.
			var table = GetActivityDataRequest(DALHelper.BuildInCondition("[Expression-ObjectID]", objIds, false));
			// Adds open (non-final) items whose ConfigurationItems link points at one of the
			// changes.
			if ((activityDataType & ActivityDataTypes.RelatedTasks) == ActivityDataTypes.RelatedTasks)
			{
				AppendRows(table, GetActivityDataRequest($@"({DALHelper.BuildInCondition("ConfigurationItems.T(SVMActivityClassChange).[Expression-ObjectID]", objIds, false)} AND T(SPSCommonClassBase).State <> {(int) SPSCommonObjectStates.Final})"));
			}
			// Adds open approvals whose Change is one of the tickets.
			if ((activityDataType & ActivityDataTypes.RelatedApprovals) == ActivityDataTypes.RelatedApprovals)
			{
				AppendRows(table, GetActivityDataRequest($@"({DALHelper.BuildInCondition("T(SVMChangeApprovalClassBase).Change.[Expression-ObjectID]", objIds, false)} AND T(SVMChangeApprovalClassBase).T(SPSCommonClassBase).State <> {(int) SPSCommonObjectStates.Final})"));
			}
			// Adds open child activities of the tickets, limited to incidents and group tickets,
			// plus service requests when that global setting is on.
			if ((activityDataType & ActivityDataTypes.RelatedActivities) == ActivityDataTypes.RelatedActivities)
			{
				var incidentsTable = "UsedInTypeSPSActivityTypeIncident IS NOT NULL OR UsedInTypeSPSActivityTypeGroupTicket IS NOT NULL";
				if (ServiceDeskGlobalSettings.TicketAndServiceRequestEnabled)
				{
					incidentsTable = "UsedInTypeSPSActivityTypeServiceRequest IS NOT NULL OR " + incidentsTable;
				}

				AppendRows(table, GetActivityDataRequest($@"({DALHelper.BuildInCondition("ParentActivities.[Expression-ObjectID]", objIds, false)}
						AND T(SPSCommonClassBase).State <> {(int) SPSCommonObjectStates.Final}
						AND ({incidentsTable}))"));
			}

			var rowsCollection = table.Rows;
			var rowsCount = rowsCollection.Count;

			var solutions = new List<string>();
			var solutionHtmls = new List<string>();
			var quickCallIds = new List<Guid>();

			var newLine = Environment.NewLine;
			Dictionary<Guid, Queue<Guid>> activitiesByType = null;

			Queue<Guid> initiatorQueue = null;
			var incidentsNoInitiatorQueue = new Queue<string>();

			for (var rowIndex = 0; rowIndex < rowsCount; rowIndex++)
			{
				var row = rowsCollection[rowIndex];

				var objId = (Guid)row["ObjectID"];
				var typeId = (Guid)row["Expression-TypeID"];

				// Rows of the input tickets feed initiators, flags and solution; other rows reach
				// only the else branch, where they are grouped by type.
				if (objIds.Contains(objId))
				{
					if ((activityDataType & ActivityDataTypes.Initiators) == ActivityDataTypes.Initiators)
					{
						// Collects distinct initiators in first-seen order; a row without one
						// records its ticket number instead, skipping blank numbers and
						// duplicates.
						var initiatorId = ConvertHelper.ParseGuid(row["InitiatorID"], Guid.Empty);
						if (initiatorId != Guid.Empty)
						{
							if (initiatorQueue == null)
								initiatorQueue = new Queue<Guid>();
							if (!initiatorQueue.Contains(initiatorId))
								initiatorQueue.Enqueue(initiatorId);
						}
						else
						{
							var ticketNumber = ConvertHelper.ParseString(row["TicketNumber"], string.Empty);
							if (!string.IsNullOrWhiteSpace(ticketNumber) && !incidentsNoInitiatorQueue.Contains(ticketNumber))
								incidentsNoInitiatorQueue.Enqueue(ticketNumber);
						}
					}

					if ((activityDataType & ActivityDataTypes.CloseRelatedValues) == ActivityDataTypes.CloseRelatedValues)
					{
						// A value counts only when the column holds a boxed int equal to 1; null
						// or any other value counts as false. Example: rows 1, 1, 0 leave
						// CloseRelatedIncidents false, while rows 1, 1 leave it true.
						var closeRelatedIncidents = (row["CloseRelatedIncidents"] is int i) && (i == 1);
						var closeRelatedProblems = (row["CloseRelatedProblems"] is int i2) && (i2 == 1);

						if (activityData.CloseRelatedIncidents != closeRelatedIncidents)
							activityData.CloseRelatedIncidents = false;

						if (activityData.CloseRelatedProblems != closeRelatedProblems)
							activityData.CloseRelatedProblems = false;
					}

					if ((activityDataType & ActivityDataTypes.NotifyUsers) == ActivityDataTypes.NotifyUsers)
					{
						// NotificationMode 3 on any ticket turns off mail to the user, and
						// NotifyAttachedUsers 0 on any ticket turns off mail to attached users.
						// Both columns are unboxed straight to int, so a DBNull there throws
						// InvalidCastException.
						if ((int)row["NotificationMode"] == 3)
							activityData.SendMailToUser = false;

						if ((int)row["NotifyAttachedUsers"] == 0)
							activityData.SendMailToAttachedUsers = false;
					}

					// Only rows of the requested type build a solution, so related rows of other
					// types never do. The current user's unpublished journal comment, if any,
					// comes first, as HTML and as converted plain text.
					if ((activityDataType & ActivityDataTypes.Solution) == ActivityDataTypes.Solution && activityTypeId == typeId)
					{
						var journalEntry = JournalManager.GetUserNotPublishedEntry(objId, SpsPrincipal.Current.InteractivePrincipal.Identity.UserFragmentID);

						var currentSolutions = new Queue<string>(3);
						var currentSolutionHtmls = new Queue<string>(3);

						if (!String.IsNullOrEmpty(journalEntry?.Comments))
						{
							currentSolutionHtmls.Enqueue(journalEntry.Comments);
							currentSolutions.Enqueue(HtmlConverter.ConvertHtmlToPlainText(journalEntry.Comments));
						}

						var incidentSolution = row["TemplateSolution"].ToString();
						var incidentSolutionHtml = row["TemplateSolutionHTML"].ToString();

						var quickCallSolution = row["QuickCallSolution"].ToString();
						var quickCallSolutionHtml = row["QuickCallSolutionHTML"].ToString();
						var quickCallId = ConvertHelper.ParseGuid(row["QuickCallID"], Guid.Empty);

						var categorySolution = row["CategorySolution"].ToString();
						var categorySolutionHtml = row["CategorySolutionHtml"].ToString();

						var incidentTemplateSolutionText = row["Solution"].ToString();
						var incidentTemplateSolutionHtml = row["SolutionHtml"].ToString();

						// After the journal text, only the first source with non-empty text or
						// HTML is added, in this order: the ticket's own solution, the task
						// template, the quick call, then the category default. Example: journal
						// "A" and quick call "B", with ticket and template empty, give text "A"
						// plus a newline plus "B" and HTML joined with <br>.
						if (!string.IsNullOrEmpty(incidentTemplateSolutionText) || !string.IsNullOrEmpty(incidentTemplateSolutionHtml))
						{
							currentSolutions.Enqueue(incidentTemplateSolutionText);
							currentSolutionHtmls.Enqueue(incidentTemplateSolutionHtml);
						}
						else if (!string.IsNullOrEmpty(incidentSolution) || !string.IsNullOrEmpty(incidentSolutionHtml))
						{
							currentSolutions.Enqueue(incidentSolution);
							currentSolutionHtmls.Enqueue(incidentSolutionHtml);
						}
						else if (!string.IsNullOrEmpty(quickCallSolution) || !string.IsNullOrEmpty(quickCallSolutionHtml))
						{
							currentSolutions.Enqueue(quickCallSolution);
							currentSolutionHtmls.Enqueue(quickCallSolutionHtml);
						}
						else if (!string.IsNullOrEmpty(categorySolution) || !string.IsNullOrEmpty(categorySolutionHtml))
						{
							currentSolutions.Enqueue(categorySolution);
							currentSolutionHtmls.Enqueue(categorySolutionHtml);
						}

						var solution = string.Join(newLine, currentSolutions.ToArray());
						var solutionHtml = string.Join("<br>", currentSolutionHtmls.ToArray());

						// The three lists stay index-aligned, one entry per matching row;
						// quickCallId is Guid.Empty for rows without a quick call.
						solutions.Add(solution);
						solutionHtmls.Add(solutionHtml);
						quickCallIds.Add(quickCallId);
					}
				}
				else if ((activityDataType & ActivityDataTypes.RelatedActivities) == ActivityDataTypes.RelatedActivities)
				{
					// Related rows are grouped by their type ID, keeping query order.
					if (activitiesByType == null)
						activitiesByType = new Dictionary<Guid, Queue<Guid>>();

					if (!activitiesByType.ContainsKey(typeId))
						activitiesByType.Add(typeId, new Queue<Guid>());

					activitiesByType[typeId].Enqueue(objId);
				}
			}

			// Left null when every requested ticket had an initiator or a blank ticket number.
			if (incidentsNoInitiatorQueue.Count > 0)
			{
				activityData.IncidentsNoInitiator = incidentsNoInitiatorQueue.ToArray();
			}

			// Incidents and service requests are merged into RelatedIncidentIds, incidents first;
			// problems, tasks and approvals each get their own array, left null when absent.
			if (activitiesByType != null)
			{
				var relatedIncidentIds = new List<Guid>();
				if (activitiesByType.TryGetValue(SVMConst.IncidentTypeId, out var relatedIncidentQueue))
				{
					relatedIncidentIds.AddRange(relatedIncidentQueue);
				}

				if (activitiesByType.TryGetValue(SVMConst.ServiceRequestTypeId, out var relatedSrsQueue))
				{
					relatedIncidentIds.AddRange(relatedSrsQueue);
				}

				if (relatedIncidentIds.Count > 0)
				{
					activityData.RelatedIncidentIds = relatedIncidentIds.ToArray();
				}

				if (activitiesByType.TryGetValue(SVMConst.ProblemTypeId, out var relatedProblemQueue))
				{
					activityData.RelatedProblemIds = relatedProblemQueue.ToArray();
				}

				if (activitiesByType.TryGetValue(SVMConst.TaskTypeId, out var relatedTaskQueue))
				{
					activityData.RelatedTaskIds = relatedTaskQueue.ToArray();
				}

				if (activitiesByType.TryGetValue(SVMConst.ChangeApprovalTypeId, out var relatedApprovalQueue))
				{
					activityData.RelatedApprovalIds = relatedApprovalQueue.ToArray();
				}
			}

			if (initiatorQueue != null)
			{
				activityData.InitiatorIDs = initiatorQueue.ToArray();
			}

			// A solution is prefilled only when all rows share one quick call ID (all Guid.Empty
			// also counts) or one joined HTML string. If no row matched, both lists are empty,
			// Distinct().Count() is 0, and SolutionText and SolutionHtml stay null rather than
			// empty.
			if ((activityDataType & ActivityDataTypes.Solution) == ActivityDataTypes.Solution &&
			    (quickCallIds.Distinct().Count() == 1 || solutionHtmls.Distinct().Count() == 1))
			{
				// Text and HTML are checked separately: each is kept only when every row produced
				// the same string, otherwise it becomes empty. Example: two tickets with the same
				// quick call but different journal comments give differing strings, so both end up
				// empty.
				var finalSolution = solutions.All(solutionItem => solutionItem == solutions.FirstOrDefault())
					? solutions.FirstOrDefault()
					: string.Empty;

				var finalSolutionHtml = solutionHtmls.All(solutionItem => solutionItem == solutionHtmls.FirstOrDefault())
					? solutionHtmls.FirstOrDefault()
					: string.Empty;

				var solutionText = string.Empty;
				var solutionHtml = string.Empty;
				if (!string.IsNullOrEmpty(finalSolution) || !string.IsNullOrEmpty(finalSolutionHtml))
				{
					if (!string.IsNullOrEmpty(solutionText))
						solutionText += Environment.NewLine;
					solutionText += finalSolution;

					if (!string.IsNullOrEmpty(solutionHtml))
						solutionHtml += "<br>";
					solutionHtml += finalSolutionHtml;
				}

				// Once this block runs, both fields are non-null, though possibly empty.
				activityData.SolutionText = solutionText;
				activityData.SolutionHtml = solutionHtml;
			}

			return activityData;
		}

		/// <summary>
		/// Copies each row of resultTable into table unless the table's primary key already finds a
		/// row with that ID, so a ticket returned by two queries is kept once, with its first
		/// values. AcceptChanges then marks all rows unchanged.
		/// </summary>
		private static void AppendRows(DataTable table, DataTable resultTable)
		{
			foreach (DataRow row in resultTable.Rows)
			{
				var existingRow = table.Rows.Find(row["ID"]);
				if (existingRow == null)
				{
					var newRow = table.NewRow();
					newRow.ItemArray = row.ItemArray;
					table.Rows.Add(newRow);
				}
			}
			table.AcceptChanges();
		}

		/// <summary>
		/// Runs one fragment query on the activity base class with the given where clause and
		/// returns its first table. All three calls in GetActivityData share this column list,
		/// which lets AppendRows copy rows by ItemArray position.
		/// </summary>
		private static DataTable GetActivityDataRequest(string @where)
		{
			var activityRequest = new FragmentRequestBase("SPSActivityClassBase",
				ColumnSelectOption.OnlySelectedColumns,
				"ID, [Expression-ObjectID] AS ObjectID, TicketNumber,\r\n" +
				"\t\t\t\t\tCloseRelatedIncidents, CloseRelatedProblems,\r\n" +
				"\t\t\t\t\tNotificationMode, NotifyAttachedUsers,\r\n" +
				"\t\t\t\t\tTaskTemplate.Solution as TemplateSolution,\r\n" +
				"\t\t\t\t\tTaskTemplate.SolutionHTML as TemplateSolutionHTML,\r\n" +
				"\t\t\t\t\tT(SPSActivityClassIncident).QuickCall.T(SPSActivityTemplateClassBase).Solution as QuickCallSolution,\r\n" +
				"\t\t\t\t\tT(SPSActivityClassIncident).QuickCall.T(SPSActivityTemplateClassBase).SolutionHTML as QuickCallSolutionHTML,\r\n" +
				"\t\t\t\t\tT(SPSActivityClassIncident).QuickCall.ID as QuickCallID,\r\n" +
				"\t\t\t\t\tCategory.DefaultSolutionHTML as CategorySolutionHTML,\r\n" +
				"\t\t\t\t\tCategory.DefaultSolution as CategorySolution, Solution, SolutionHTML,\r\n" +
				"\t\t\t\t\tInitiator.[Expression-ObjectID] as InitiatorID")
			{
				Where = @where
			};
			activityRequest.Load();

			return activityRequest.DataSet.Tables[0];
		}

		/// <summary>
		/// Returns the distinct initiators of the tickets, or an empty array when none has one.
		/// </summary>
		public Guid[] GetInitiators(List<Guid> ticketIds)
		{
			var activityData = GetActivityData(ticketIds, ActivityDataTypes.Initiators);
			return activityData.InitiatorIDs ?? Array.Empty<Guid>();
		}

		/// <summary>
		/// Overwrites both ref values with the merged solution, or with null when none could be
		/// merged, so the incoming values are never kept.
		/// </summary>
		public void InitializeSolution(Guid[] ticketObjectIds, ref string solutionText, ref string solutionHtml)
		{
			var activityData = GetActivityData(ticketObjectIds, ActivityDataTypes.Solution);

			solutionText = activityData.SolutionText;
			solutionHtml = activityData.SolutionHtml;
		}

		/// <summary>
		/// Returns related incident and service request IDs together in relatedIncidentIds, plus
		/// related problems; both are empty arrays instead of null when none are found.
		/// </summary>
		public void GetRelatedActivities(Guid[] ticketObjectIds, out Guid[] relatedIncidentIds, out Guid[] relatedProblemIds)
		{
			var activityData = GetActivityData(ticketObjectIds, ActivityDataTypes.RelatedActivities);

			relatedIncidentIds = activityData.RelatedIncidentIds ?? Array.Empty<Guid>();
			relatedProblemIds = activityData.RelatedProblemIds ?? Array.Empty<Guid>();
		}

		/// <summary>
		/// Each output is true only when every ticket has the matching column equal to 1, and true
		/// for an empty input.
		/// </summary>
		public void InitCloseRelatedValues(Guid[] activitiesObjectId, out bool closeRelatedIncidents, out bool closeRelatedProblems)
		{
			var activityData = GetActivityData(activitiesObjectId, ActivityDataTypes.CloseRelatedValues);

			closeRelatedIncidents = activityData.CloseRelatedIncidents;
			closeRelatedProblems = activityData.CloseRelatedProblems;
		}

		/// <summary>
		/// An empty input returns both as true without a query.
		/// </summary>
		public void InitSendMailToUserValues(IEnumerable<Guid> objectIds, out bool sendMailToUser, out bool sendMailToAttachedUsers)
		{
			var activityData = GetActivityData(objectIds, ActivityDataTypes.NotifyUsers);

			sendMailToUser = activityData.SendMailToUser;
			sendMailToAttachedUsers = activityData.SendMailToAttachedUsers;
		}

		/// <summary>
		/// Reads announcement-to-activity relation rows whose announcement side matches one of the
		/// given IDs and maps the activity object ID to its type ID. Dictionary.Add throws if the
		/// same activity object ID appears twice. The Get…InitInfo methods use only the keys.
		/// </summary>
		public Dictionary<Guid, Guid> GetAnnouncements(IEnumerable<Guid> ticketObjectIds)
		{
			var retireAnnouncements = new Dictionary<Guid, Guid>();

			var fragmentRequest = new FragmentRequestBase("SchemaRelation-SVMAnnouncementClassBase2SPSActivityClassBase",
				ColumnSelectOption.OnlySelectedColumns,
				"Activities.[Expression-ObjectID] as ObjectID, Activities.T(SPSCommonClassBase).TypeID as TypeID")
			{
				Where = DALHelper.BuildInCondition("Announcements.[Expression-ObjectID]", ticketObjectIds, false),
				SuppressSecurityColumns = true,
				SuppressTypeIDHelperColumn = true
			};
			fragmentRequest.Load();

			var rows = fragmentRequest.DataSet.Tables[fragmentRequest.SelectTableName].Rows;

			foreach (DataRow row in rows)
			{
				var objId = ConvertHelper.ParseGuid(row["ObjectID"]);
				var typeId = ConvertHelper.ParseGuid(row["TypeID"]);

				retireAnnouncements.Add(objId, typeId);
			}

			return retireAnnouncements;
		}

		/// <summary>
		/// Returns the distinct users attached to any of the tickets and, with includeInitiator,
		/// also the users who initiated them, the two conditions joined by OR. The Get…InitInfo
		/// methods pass false, so an initiator is returned only when also attached.
		/// </summary>
		public Guid[] GetAttachedUsers(List<Guid> ticketIds, bool includeInitiator)
		{
			var fragmentRequest = new FragmentRequestBase("SPSUserClassBase", ColumnSelectOption.OnlySelectedColumns, "[Expression-ObjectID]");

			var whereClauses = new List<string>
			{
				DALHelper.BuildInCondition("AttachedActivities.[Expression-ObjectID]", ticketIds, false)
			};

			if (includeInitiator)
			{
				whereClauses.Add(DALHelper.BuildInCondition("InitiatedActivities.[Expression-ObjectID]", ticketIds, false));
			}

			fragmentRequest.Where = string.Join(" OR ", whereClauses.ToArray());
			fragmentRequest.AllowDistinct = true;

			fragmentRequest.Load();

			var attachedUserRows = fragmentRequest.DataSet.Tables[0].Rows;
			var attachedUsers = new Guid[attachedUserRows.Count];

			for (var i = 0; i < attachedUserRows.Count; i++)
			{
				attachedUsers[i] = (Guid)attachedUserRows[i]["Expression-ObjectID"];
			}

			return attachedUsers;
		}

		/// <summary>
		/// Queries each incident separately and returns the result only if all are equal, else
		/// null.
		/// </summary>
		public talnerex.SPS.Contracts.ServiceManager.DataContracts.AffectedByIncident GetAffectedAssetAndService(IEnumerable<Guid> incidentIds)
		{
			var assetAndServices = incidentIds.Select(GetAffectedByIncident);
			return GetSameValueOrDefault(assetAndServices);
		}

		/// <summary>
		/// A missing incident or error type counts as the enum default, 0, and mixed values also
		/// give 0. Example: types 2, 2 give 2; types 2, 3 give 0.
		/// </summary>
		public int GetIncidentErrorType(IEnumerable<Guid> incidentIds)
		{
			var errorTypes = incidentIds.Select(incidentId => (int) (GetErrorType(incidentId) ?? default(ActivityErrorType)));
			return GetSameValueOrDefault(errorTypes);
		}

		/// <summary>
		/// True when every loaded row has a non-zero NotifyAttachedUsers; a null value parses as 0
		/// and makes it false. No rows give true, because All on an empty sequence is true.
		/// </summary>
		public bool GetAttachedUserNotificationFlag(List<Guid> objectIds)
		{
			var dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassBase"), "NotifyAttachedUsers", DALHelper.BuildInCondition("[Expression-ObjectID]", objectIds, false));

			return dt.Rows.Cast<DataRow>().All(r => ConvertHelper.ParseInt(r["NotifyAttachedUsers"], 0) != 0);
		}

		public Guid GetIncidentsTicketCategory(Guid[] ticketObjectIds)
			=> GetActivityCategory(ticketObjectIds, SVMConst.IncidentTypeId);

		public Guid GetServiceRequestTicketCategory(Guid[] ticketObjectIds)
			=> GetActivityCategory(ticketObjectIds, SVMConst.ServiceRequestTypeId);

		public Guid GetProblemsTicketCategory(Guid[] ticketObjectIds)
			=> GetActivityCategory(ticketObjectIds, SVMConst.ProblemTypeId);

		public Guid GetTasksTicketCategory(Guid[] ticketObjectIds)
			=> GetActivityCategory(ticketObjectIds, SVMConst.TaskTypeId);

		public Guid GetChangesTicketCategory(Guid[] ticketObjectIds)
			=> GetActivityCategory(ticketObjectIds, SVMConst.ChangeRequestTypeId);

		/// <summary>
		/// Reads the category of each object one at a time under the given type and returns it only
		/// if all agree; null, empty or mixed input gives an empty GUID.
		/// </summary>
		private static Guid GetActivityCategory(Guid[] objIDs, Guid typeID)
		{
			return (objIDs == null || objIDs.Length <= 0)
				? default(Guid)
				: GetSameValueOrDefault(objIDs.Select(id => ConvertHelper.ParseGuid(talnerex.SPS.DataLayer.DataReader.ObjectReader.GetValue(typeID, id, "RelatedSPSActivityClassBase.Category"))));
		}

		/// <summary>
		/// Returns null when no article has that ID. The query aliases SolutionText as Solution and
		/// Solution as SolutionHtml, so the plain text and HTML come from those two columns; nulls
		/// become empty strings.
		/// </summary>
		public CloseTicketSolution GetSolutionFromKbArticle(Guid kbArticleId)
		{
			using (new SpsBizLogicSecurityContext())
			{
				var dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SVMKBArticleClassBase"), "SolutionText as Solution, Solution as SolutionHtml", $"[ID]= '{kbArticleId}'").Rows;
				return dt.Count == 0
					? null
					: new CloseTicketSolution
					{
						SolutionText = ConvertHelper.ParseString(dt[0]["Solution"], string.Empty),
						SolutionHtml = ConvertHelper.ParseString(dt[0]["SolutionHtml"], string.Empty)
					};
			}
		}

		/// <summary>
		/// Lists the reasons for the given state and state group in Position order, leaving out
		/// five fixed reasons.
		/// </summary>
		public Dictionary<string, string> GetCloseReasons(int state, int stateGroup)
		{
			var filter = $"Value <> {(int) SPSObjectStateReasons.RefusedJournalClosing} AND Value <> {(int) SPSObjectStateReasons.DragAndDrop2ndLevel} AND Value <> {(int) SPSObjectStateReasons.Started} AND Value <> {(int) SPSObjectStateReasons.Escalated} AND Value <> {(int) SPSObjectStateReasons.Solved} AND StateGroup = {stateGroup} AND State = {state}";

			return GetDataForPicker("SPSCommonPickupObjectStateReason", filter);
		}

		public Dictionary<string, string> GetAvailabilities()
		{
			return GetDataForPicker("SVCServicePickupAvailability", "");
		}

		public Dictionary<string, string> GetApprovalReasons()
		{
			return GetDataForPicker("SPSCommonPickupObjectStateReason", $"StateGroup = {(int)SPSObjectStateReasonGroups.SVMChangeApprovalState}");
		}

		public Dictionary<string, string> GetErrorTypes()
		{
			return GetDataForPicker("SVMActivityPickupErrorType", "");
		}

		public Dictionary<string, string> GetTaskReasons()
		{
			return GetDataForPicker("SPSCommonPickupObjectStateReason", $"StateGroup = {(int)SPSObjectStateReasonGroups.SVMChangeTaskState}");
		}

		/// <summary>
		/// Filters and sorts the pickup table with DataTable.Select syntax, then maps Value to
		/// DisplayString. An empty filter returns all rows, and ToDictionary throws on a repeated
		/// Value.
		/// </summary>
		private static Dictionary<string, string> GetDataForPicker(string tableName, string filterExpression = "", string sortExpression = "Position ASC")
		{
			var rows = PickupBroker.Instance.GetPickupDataTable(tableName).Select(filterExpression, sortExpression);
			return rows.ToDictionary(row => row["Value"].ToString(), row => row["DisplayString"].ToString());
		}

		/// <summary>
		/// Closes each incident in its own call with the same close info, so an exception on one
		/// stops the loop after the earlier calls were already made.
		/// </summary>
		public void CloseIncidents(CloseActivityInfo closeData)
		{
			foreach (var incidentId in closeData.TicketObjectIds)
			{
				_svmIncidentService.Close(new[] { incidentId }, closeData.CloseInfo);
			}
		}

		/// <summary>
		/// Returns null when the incident is not found. The affected asset and service take
		/// precedence when set; otherwise the plain ones, or an empty GUID, are used. Example:
		/// Asset A with AssetAffected empty gives AssetId A.
		/// </summary>
		public talnerex.SPS.Contracts.ServiceManager.DataContracts.AffectedByIncident GetAffectedByIncident(Guid incidentId)
		{
			var dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassIncident"), "Asset, AssetAffected, T(SPSActivityClassBase).Service AS Service, ServiceAffected", $"[Expression-ObjectID] = '{incidentId}'");
			if (dt.Rows.Count == 0)
				return null;

			var row = dt.Rows[0];
			var assetId = ConvertHelper.ParseGuid(row["Asset"], Guid.Empty);
			var assetIdAffected = ConvertHelper.ParseGuid(row["AssetAffected"], Guid.Empty);
			var serviceSupportGroup = ConvertHelper.ParseGuid(row["Service"], Guid.Empty);
			var serviceSupportGroupAffected = ConvertHelper.ParseGuid(row["ServiceAffected"], Guid.Empty);

			return new talnerex.SPS.Contracts.ServiceManager.DataContracts.AffectedByIncident
			{
				AssetId = assetIdAffected != Guid.Empty ? assetIdAffected : assetId,
				ServiceId = serviceSupportGroupAffected != Guid.Empty ? serviceSupportGroupAffected : serviceSupportGroup,
			};
		}

		/// <summary>
		/// Returns null when the incident is not found. The fallback is the ErrorType default of a
		/// fragment freshly created for a new GUID, and the quick call's error type replaces it
		/// when it parses as an int.
		/// </summary>
		public ActivityErrorType? GetErrorType(Guid incidentId)
		{
			var dt = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassIncident"), "QuickCall.T(SPSActivityTemplateClassBase).ErrorType AS ActivityErrorType", $"[Expression-ObjectID] = '{incidentId}'");
			if (dt.Rows.Count == 0)
				return null;

			var dataFragment = FragmentRequest.CreateFragment(SPSDataEngineSchemaReader.ClassGetIDFromName("SPSActivityClassBase"), Guid.NewGuid());
			var activityError = dataFragment.FragmentTable.Rows.OfType<DataRow>().First()["ErrorType"];

			var errorType = (ActivityErrorType)activityError;

			var row = dt.Rows[0];
			errorType = (ActivityErrorType)ConvertHelper.ParseInt(row["ActivityErrorType"], (int)errorType);

			return errorType;
		}

		/// <summary>
		/// Looks only at the given tickets that are major incidents visible in the service
		/// availability center. When at least one exists, the message shows if the number of
		/// Concept communications on those IDs differs from the number of input tickets. Example:
		/// three tickets, two major incidents and two Concept communications give 2 ≠ 3, so true.
		/// Null or empty input gives (false, false).
		/// </summary>
		private (bool serviceHealthStatusValue, bool communicationMessageVisible) IncidentRelatedVisible(Guid[] ticketObjectIds)
		{
			if (ticketObjectIds != null && ticketObjectIds.Length > 0)
			{
				var resultsTable = FragmentRequestBase.SimpleLoad(SVMConst.ActivityClassBaseId, "[Expression-ObjectID] as ObjID, T(SPSActivityClassIncident).ServiceAffected.UsedInTypeSPSArticleTypeService as IsSingle",
					$"UsedInTypeSPSActivityTypeIncident IS NOT NULL AND {AsqlHelper.BuildInCondition("[Expression-ObjectID]", ticketObjectIds)} AND VisibleInServiceAvailabilityCenter = 1 AND T(SPSActivityClassIncident).MajorIncident = 1")
					.Rows.Cast<DataRow>().ToArray();

				var majorIncidents = resultsTable.Select(row => ConvertHelper.ParseGuid(row["ObjID"]))
					.ToArray();

				var serviceHealthStatusValue = resultsTable.Any(row => ConvertHelper.ParseGuid(row["IsSingle"], Guid.Empty) != Guid.Empty);

				var communicationMessageVisible = false;
				if (majorIncidents.Length != 0)
				{
					communicationMessageVisible = FragmentRequestBase.SimpleLoad(SVMConst.CommunicationClassId, "ID", $"{AsqlHelper.BuildInCondition("[Expression-ObjectID]", majorIncidents)} AND Status = {(int)CommunicationStatus.Concept}").Rows.Cast<DataRow>().Count() != ticketObjectIds.Length;
				}
				return (serviceHealthStatusValue, communicationMessageVisible);
			}
			return (false, false);
		}

		/// <summary>
		/// Same steps as IncidentRelatedVisible for changes visible in the availability center,
		/// with no major flag: it reads the Services link and counts communications in InitialState
		/// instead of Concept.
		/// </summary>
		private (bool serviceHealthStatusValue, bool communicationMessageVisible) ChangeRelatedVisible(Guid[] objectIds)
		{
			if (objectIds != null && objectIds.Length > 0)
			{
				var resultsTable = FragmentRequestBase.SimpleLoad(SVMConst.ActivityClassBaseId, "[Expression-ObjectID] as ObjID, Services.UsedInTypeSPSArticleTypeService as IsSingle",
					$"UsedInTypeSVMChangeRequestType IS NOT NULL AND {AsqlHelper.BuildInCondition("[Expression-ObjectID]", objectIds)} AND VisibleInServiceAvailabilityCenter = 1")
					.Rows.Cast<DataRow>().ToArray();

				var changes = resultsTable.Select(row => ConvertHelper.ParseGuid(row["ObjID"]))
					.ToArray();

				var serviceHealthStatusValue = resultsTable.Any(row => ConvertHelper.ParseGuid(row["IsSingle"], Guid.Empty) != Guid.Empty);

				var communicationMessageVisible = false;
				if (changes.Length != 0)
				{
					communicationMessageVisible = FragmentRequestBase.SimpleLoad(SVMConst.CommunicationClassId, "ID", $"{AsqlHelper.BuildInCondition("[Expression-ObjectID]", changes)} AND Status = {(int)CommunicationStatus.InitialState}").Rows.Cast<DataRow>().Count() != objectIds.Length;
				}

				return (serviceHealthStatusValue, communicationMessageVisible);
			}
			return (false, false);
		}

		/// <summary>
		/// Loads the categories of all tickets in one query, with null categories read as empty
		/// GUIDs. IDs with no row drop out, so the shared value reflects only the tickets found.
		/// </summary>
		private static Guid GetTicketCategory(Guid[] ticketObjectIds)
			=> ticketObjectIds == null || ticketObjectIds.Length <= 0
				? default(Guid)
				: GetSameValueOrDefault(FragmentRequestBase
					.SimpleLoad(SVMConst.ActivityClassBaseId, "Category", $"{AsqlHelper.BuildInCondition("[Expression-ObjectID]", ticketObjectIds)}")
					.Rows.Cast<DataRow>().Select(row => row.Field<Guid?>("Category") ?? Guid.Empty));

		/// <summary>
		/// Returns the first item when every item equals it under
		/// EqualityComparer&lt;T&gt;.Default, and default(T) when any differs or the sequence is
		/// empty. It stops at the first mismatch, so a lazy sequence such as per-ID queries is not
		/// read further. Example: [5, 5, 5] gives 5; [5, 6, 5] gives default after reading two
		/// items.
		/// </summary>
		private static T GetSameValueOrDefault<T>(IEnumerable<T> items)
		{
			using (var enumerator = items.GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					var firstValue = enumerator.Current;
					var compare = EqualityComparer<T>.Default;
					while (enumerator.MoveNext())
					{
						if (!compare.Equals(enumerator.Current, firstValue))
							return default(T);
					}
					return firstValue;
				}
				return default(T);
			}
		}
	}
}
