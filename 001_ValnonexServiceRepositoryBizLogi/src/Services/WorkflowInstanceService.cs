/*
 * Exposes workflow process instance operations: bulk state changes (cancel, terminate, suspend,
 * resume), a progress view of one instance's steps, and the objects related to an instance, all
 * read through the SPS data layer. State changes first resolve the selected object IDs into
 * instance descriptors, check every descriptor's state, and then hand each one to an executer from
 * the injected factory. The progress view merges the instance's recorded steps with its workflow
 * template's steps into one ordered chain, which is then converted into nested ProgressStep
 * records. Related objects are loaded per instance, grouped by type, and enriched with each type's
 * display expression and configuration-item names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceRepository.Contracts.Workflows;
using Valnonex.Workflows.Contracts;
using talnerex.SPS.Contracts.Portal.DataContracts;
using talnerex.SPS.DataLayer;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.ServiceManagement;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
    public class WorkflowInstanceService : IWorkflowInstanceService
    {
        /// <summary>
        /// Supplies the executer that Execute uses to apply each action to a resolved instance.
        /// </summary>
        private readonly IWorkflowInstanceFactory _workflowInstanceFactory;

        public WorkflowInstanceService( IWorkflowInstanceFactory workflowInstanceFactory )
        {
            _workflowInstanceFactory = workflowInstanceFactory;
        }

        /// <summary>
        /// Looks up a localized resource string keyed by this class and the given id; it supplies
        /// the progress-chain titles and descriptions.
        /// </summary>
        public static String GetString(String id)
        {
            return Resources.GRM.GetString(typeof(WorkflowInstanceService), id);
        }

        public void Cancel( System.Guid[] selectedObjects )
        {
            Execute( WorkflowInstanceAction.Cancel, selectedObjects );
        }

        public void Terminate( Guid[] selectedObjects )
        {
            Execute( WorkflowInstanceAction.Terminate, selectedObjects );
        }

        public void Suspend( Guid[] selectedObjects )
        {
            Execute( WorkflowInstanceAction.Suspend, selectedObjects );
        }

        public void Resume( Guid[] selectedObjects )
        {
            Execute( WorkflowInstanceAction.Resume, selectedObjects );
        }

        /// <summary>
        /// Gives the same result as GetProcess: the progress chain from GetStepProcess, with each
        /// item converted by ConvertToProgressStep.
        /// </summary>
        public ProgressStep[] GetSteps( Guid processId )
        {
            return this.GetStepProcess( processId ).Select( ConvertToProgressStep ).ToArray();
        }

        public ProgressStep[] GetProcess( Guid processId )
        {
            return this.GetStepProcess( processId ).Select( ConvertToProgressStep ).ToArray();
        }

        public ProcessRelatedObject[] GetRelationObjects( Guid processId )
        {
            return GetProcessRelatedObjects( processId );
        }

        /// <summary>
        /// Filters process instances by the object ID of their workflow and returns the instances'
        /// own object IDs; the InstanceID and state columns are loaded but not used.
        /// </summary>
        public Guid[] GetInstances( Guid[] workflowIds )
        {
            var dt = FragmentRequestBase.SimpleLoad(
                     SPSDataEngineSchemaReader.ClassGetIDFromName( "PLSLWorkflowProcessInstanceClassBase" ),
                     "instanceID as InstanceID,[Expression-ObjectID] as ObjectId, T(PLSLProcessInstanceClassBase).State as state",
                     AsqlHelper.BuildInCondition( "Workflow.[Expression-ObjectID]", workflowIds ) );

            return dt.Rows.Cast<DataRow>().Select( row => (Guid)row["ObjectId"] ).ToArray();
        }

        #region protected

        #region Privat

        /// <summary>
        /// Builds display information for related objects, one type at a time. Each key is a type
        /// ID and its value holds the object IDs of that type. A type with no DisplayExpression
        /// meta info is skipped, so its objects get no entry.
        /// </summary>
        private List<RelatedObjectInfo> GetTypeNames(
            List<KeyValuePair<System.Guid, System.Guid[]>> typeWithObjectIds )
        {
            var retVal = new List<RelatedObjectInfo>();

            if( typeWithObjectIds != null )
            {
                foreach( var pair in typeWithObjectIds )
                {
                    var fromExpr = SPSDataEngineSchemaReader.TypeGetMetaInfo(
                        pair.Key, "DisplayExpression" );

                    if( string.IsNullOrEmpty( fromExpr ) ) continue;

                    // The type's display expression is evaluated in the query itself, so each row
                    // already carries the rendered display string next to the object ID.
                    var dt = FragmentRequestBase.SimpleLoad(
                        SPSDataEngineSchemaReader.TypeGetClassIDFromID(
                        pair.Key ),
                        fromExpr + " as DisplayString, ID as ObjId",
                        AsqlHelper.BuildInCondition( "ID", pair.Value ) );

                    // EntityType and EntityName stay null when the type is not among the
                    // configuration items, or when there is no configuration item list at all.
                    var cdi = ( SPSDataEngineSchemaReader.ConfigurationItems != null && 
                        SPSDataEngineSchemaReader.ConfigurationItems.Contains( pair.Key ) ) ? 
                        SPSDataEngineSchemaReader.ConfigurationItems[pair.Key] : null ;

                    foreach( DataRow row in dt.Rows )
                    {
                        retVal.Add( new RelatedObjectInfo
                        {
							DisplayString = row["DisplayString"].ToString(), 
                            Id = (Guid)row["ObjId"],
                            EntityType = cdi?.Name,
                            EntityName = cdi?.CurrentCultureDisplayName,
                        } );
                        
                    }
                }
            }
            return retVal;
        }

        private ProcessRelatedObject[] GetProcessRelatedObjects( Guid processId )
        {
            // The filter is built by formatting the Guid into the where string; it selects the
            // related-object rows of this one process instance.
            var frg = new FragmentRequestBase( "PLSLProcessInstanceClassRelatedObject", ColumnSelectOption.All, null )
            {
                Where = string.Format( "[Expression-ObjectID] = '{0}'", processId )
            };
            frg.Load();
 
            // ObjectID and TypeID that cannot be parsed become Guid.Empty.
            var retVal = frg.DataSet.Tables[0].Rows.Cast<DataRow>()
                            .Select( row => new ProcessRelatedObject
                            {
                                ID = ConvertHelper.ParseGuid( row["ObjectID"] , Guid.Empty ), 
                                CI = ConvertHelper.ParseGuid( row["TypeID"], Guid.Empty ), 
                                RelationType = (ProcessObjectRelationType)row["Type"]
                            } )
                            .ToArray();

            // Objects are grouped by type ID (CI) so that GetTypeNames runs one query per type
            // instead of one per object.
            var typeNames = GetTypeNames(
                    retVal.GroupBy( x => x.CI )
                          .Select( r=> new KeyValuePair<Guid, Guid[]>( r.Key, r.Select( s=>s.ID ).ToArray())).ToList() );

            foreach( var processRelatedObject in retVal )
            {
                // The match is by object ID only; ObjectInfo stays null for objects whose type was
                // skipped for lacking a display expression.
                processRelatedObject.ObjectInfo = typeNames.FirstOrDefault( r => processRelatedObject.ID == r.Id );
            }
            return retVal.ToArray();
        }

		/// <summary>
		/// Builds the ordered progress chain: a Started item, then each recorded step sorted by
		/// start time, then the template steps not yet reached (marked pending), then a closing
		/// Fulfilled item. It returns an empty array when no template steps are found, including
		/// when no recorded step references a template step.
		/// </summary>
		private ProgressChainItem[] GetStepProcess(Guid workflowProcessId)
		{
			var wf = ObjectRequest.GetSPSObject(new Guid("3f84df74-ed0e-e211-3b89-70f1a151ae71"), workflowProcessId);
			var tableName = "PLSLProcessInstanceClassStep";

			// The step table is loaded on demand only when the object's data set does not already
			// hold it.
			if (!wf.ObjectDataSet.Tables.Contains(tableName))
			{
				ObjectRequest objReq1 = new ObjectRequest(wf, new[] { tableName });
				objReq1.FragmentRequestList[tableName].ColumnSelectOption |= ColumnSelectOption.Prepared;
				objReq1.Load();
			}
			var steps = wf.ObjectDataSet.Tables[tableName].Select("", "Start ASC");

			List<DataRow> workflowTemplateSteps = null;

			// Template steps are needed only when at least one recorded step points to a template
			// step by Guid; they are filtered by the instance's Workflow value matched against
			// Version and ordered by Position.
			if (steps.Any(s => s["WorkflowStep"] is Guid))
			{
				var workflowTemplateSetSteps = new FragmentRequestBase("PLSLXamlComponentClassStep",
					ColumnSelectOption.Prepared, "Position, ID, Name, Image, Icon, Version")
				{
					Where = String.Format("Version = '{0}'", wf["PLSLWorkflowProcessInstanceClassBase"]["Workflow"])
				};
				workflowTemplateSetSteps.AddExtension(new FragmentRequestExtensionOrdered(-1, 0, "Position", "ASC"));

				workflowTemplateSetSteps.Load();
				workflowTemplateSteps = workflowTemplateSetSteps.DataSet.Tables[0].Rows.Cast<DataRow>().ToList();
			}

			if (workflowTemplateSteps == null || workflowTemplateSteps.Count == 0) return new ProgressChainItem[0];

			var retVall = new List<ProgressChainItem>();

			var lastMatchedStepId = Guid.Empty;

			retVall.Add(new ProgressChainItem
			{
				Title = GetString("Progress.Title.Started"),
				Text1 = ((DateTime)wf["PLSLProcessInstanceClassBase"]["Start"]).ToString("d"),
				ImageUrl = "/WM/Images/Icons/48x48/form_yellow.png",
				Icon = "assignment_turned_in"
			});
			foreach (var sr in steps)
			{
				var ImageUrl = string.Empty;
				string Icon = null;
				var Title = sr["Name"].ToString();

				// A recorded step that matches a template step takes the template's name, image
				// and icon, and it becomes the last matched step. Unmatched steps keep their own
				// name and have no image or icon.
				if (sr["WorkflowStep"] is Guid)
				{
					Guid workflowStepId = (Guid)sr["WorkflowStep"];

					var cstep = workflowTemplateSteps.FirstOrDefault(it => ((Guid)it["ID"]) == workflowStepId);

					if (cstep != null)
					{
						Title = cstep["Name"].ToString();
						ImageUrl = this.AdjustImage(cstep["Image"].ToString());
						Icon = cstep["Icon"].ToString();
						lastMatchedStepId = workflowStepId;
					}
				}

				// A step with no End value counts as still running, so it is shown as the active
				// step.
				var inProgress = (sr["End"] is DBNull);

				retVall.Add(new ProgressChainItem
				{
					Title = Title,
					Text1 = GetString(inProgress ? "Progress.Description.InProgress" : "Progress.Description.Completed"),
					IsActiveStep = inProgress,
					ImageUrl = ImageUrl,
					Icon = Icon
				});
			}
			// Template steps up to and including the last matched one are skipped and the rest are
			// added as pending. Example: template A, B, C, D with last match B gives A skipped, B
			// skipped (flag becomes false), then C and D pending. With no match at all, every
			// template step is added.
			bool foundCompleted = (lastMatchedStepId != Guid.Empty);
			foreach (var d in workflowTemplateSteps)
			{
				if (foundCompleted)
				{
					foundCompleted = ((Guid)d["ID"] != lastMatchedStepId);
				}
				else
				{
					retVall.Add(new ProgressChainItem
					{
						ImageUrl = this.AdjustImage(d["Image"].ToString()),
						Icon = d["Icon"].ToString(),
						Title = d["Name"].ToString(),
						IsActiveStep = false,
						Text1 = GetString("Progress.Description.Pending")
					});
				}
			}

			// The instance counts as finished when its base End field holds a DateTime.
			bool succeeded = (wf["PLSLProcessInstanceClassBase"]["End"] is DateTime);

			//hardcoded End-Schritt , soll das der Letzte Active step werden, feste Werte
			retVall.Add(new ProgressChainItem
			{
				Title = GetString("Progress.Title.Fulfilled"),
				Text1 = GetString(succeeded ? "Progress.Description.Completed" : "Progress.Description.Pending"),
				IsActiveStep = !retVall.Any(item => item.IsActiveStep) && !succeeded,
				ImageUrl = "/WM/Images/Icons/48x48/signal_flag_checkered.png",
				Icon = "flag",
				CreatedDate = !succeeded ? null : (DateTime?)wf["PLSLProcessInstanceClassBase"]["End"]
			});
			// The Fulfilled item is active only if the instance has not ended and no earlier item
			// is active; its CreatedDate is the end date once the instance has ended.
			return retVall.ToArray();
		}

		/// <summary>
		/// Converts a chain item into a ProgressStep; null input gives null. Icon prefers the icon
		/// name and falls back to ImageUrl when the icon is empty or whitespace. Child items are
		/// converted recursively into Steps.
		/// </summary>
		internal static ProgressStep ConvertToProgressStep(ProgressChainItem progressChainItem)
        {
            if( progressChainItem == null ) return null;

            var retVal = new ProgressStep
            {
                Title = progressChainItem.Title,
                Description = progressChainItem.Text1,
                Status = progressChainItem.Text2,
                Date = progressChainItem.CreatedDate,
                Icon = (!string.IsNullOrWhiteSpace( progressChainItem.Icon )) ? progressChainItem.Icon : progressChainItem.ImageUrl,
                Active = progressChainItem.IsActiveStep,
                Failed = progressChainItem.Failed
            };

            if( progressChainItem.ChildItems != null )
            {
                var steps = new List<ProgressStep>();
                foreach( var item in progressChainItem.ChildItems )
                {
                    steps.Add( ConvertToProgressStep( item ) );
                }
                retVal.Steps = steps.ToArray();
            }

            return retVal;
        }

        /// <summary>
        /// Loads one descriptor per process instance whose object ID is among objIds; IDs with no
        /// matching instance produce no descriptor.
        /// </summary>
        internal static WorkflowInstanceDescriptor[] ResolveWorkflow( Guid[] objIds )
        {
            var dt = FragmentRequestBase.SimpleLoad(
                     SPSDataEngineSchemaReader.ClassGetIDFromName( "PLSLWorkflowProcessInstanceClassBase" ),
                     "InstanceId, Workflow.T(PLSLComponentClassBase).Name AS Name, T(PLSLProcessInstanceClassBase).State as State, [Expression-ObjectID] as ObjID",
                     AsqlHelper.BuildInCondition( "[Expression-ObjectID]", objIds ) );

            return  dt.Rows.Cast<DataRow>().Select( row => new WorkflowInstanceDescriptor
            {
                InstanceId = ConvertHelper.ParseGuid( row["InstanceId"] ),
                Name = ConvertHelper.ParseString( row["Name"] ),
                State = (ProcessTrackingState)row["State"],
                Id = ConvertHelper.ParseGuid(row["ObjID"])
            } ).ToArray();
        }

        /// <summary>
        /// The state check covers every resolved instance before any action runs, so one instance
        /// in a disallowed state aborts the whole batch with a PandoraException whose message key
        /// is built from the action name. Among the checks, Cancel and Terminate are refused for
        /// instances already canceled or terminated, and Suspend is refused for canceled ones.
        /// </summary>
        protected void Execute( WorkflowInstanceAction action, Guid[] selectedObjects )
        {
            var elements = ResolveWorkflow( selectedObjects );

            if( elements.Any( a => ( ( action == WorkflowInstanceAction.Cancel || action == WorkflowInstanceAction.Terminate ) && ( a.State == ProcessTrackingState.Canceled || a.State == ProcessTrackingState.Terminated ) )
                || ( action == WorkflowInstanceAction.Resume && !( a.State == ProcessTrackingState.Terminated || a.State == ProcessTrackingState.Suspended ) )
                || ( action == WorkflowInstanceAction.Suspend && ( a.State == ProcessTrackingState.Canceled ) ) ) )
            {
                throw new PandoraException( string.Format( "{0}.WrongStatusError.Message", action ) );
            }

            // A fresh executer is requested from the factory for each instance.
            elements.ToList().ForEach( i => _workflowInstanceFactory.GetExecuter().Execute( action, i ) );
        }

        #endregion

        /// <summary>
        /// Case-insensitive prefix check: "Icons/x.png" becomes "/WM/Images/Icons/x.png", and any
        /// other path is returned unchanged.
        /// </summary>
        private string AdjustImage(string img)
        {
            if (img.StartsWith("Icons/", StringComparison.InvariantCultureIgnoreCase))
            {
                return "/WM/Images/" + img;
            }
            return img;
        }

        #endregion
    }
}
