/*
 * Builds the progress chain shown for a tracked workflow process and reads the visual step
 * definitions behind it. BuildProgressChainForProcess turns each recorded progress step into a
 * chain item, matching it to the workflow version's visual steps loaded by the private
 * GetWorkflowVersionSteps. It then appends the visual steps not yet reached.
 * GetVisualizationGroupSteps reads a pickup table and returns every step in the same step group as
 * a given pickup value. Both loaders pass their rows through AdjustImagePathes before mapping, so
 * paths starting with Icons/ become rooted under the image folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Contracts.Process;
using talnerex.SPS.Contracts.Portal.DataContracts;
using talnerex.SPS.DataLayer;
using PickupValue = Valnonex.Workflows.Contracts.Process.PickupValue;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public static class ProcessProgress
    {
        #region methods

        /// <summary>
        /// Returns an empty array when no steps were recorded or the process has no workflow id.
        /// Otherwise it returns one item per recorded step in recorded order, followed by the
        /// visual steps that are not yet started.
        /// </summary>
        public static ProgressChainItem[] BuildProgressChainForProcess(ProcessTrackingInfo processInfo, string finishedStepLabel, string notStartedStepLabel, string inProgressStepLabel)
        {
            var steps = new List<ProgressChainItem>();
            if (processInfo.ProgressSteps.Length == 0)
                return steps.ToArray();

            if(processInfo.WorkflowId != Guid.Empty)
            {
                // Only the workflow and version narrow this query; the step id is passed empty, so
                // no subquery is added.
                WorkflowVisualStepInfo[] allVisualSteps = GetWorkflowVersionSteps(processInfo.WorkflowId, processInfo.WorkflowVersionId, Guid.Empty);

                // Holds the visual step id of the last recorded step that had one, which marks
                // where the appended not-started part begins.
                Guid cntVisuliastionStep = Guid.Empty;

                // Create steps from already started steps
                ProgressChainItem currentActiveStep = null;
                foreach (ProcessStepRecord processStep in processInfo.ProgressSteps)
                {
                    WorkflowVisualStepInfo visualstep = null;

                    // get visualization step and image
                    if (processStep.VisualStep != Guid.Empty && allVisualSteps != null)
                    {
                        visualstep = allVisualSteps.FirstOrDefault(row => row.Id == processStep.VisualStep);
                        cntVisuliastionStep = processStep.VisualStep;
                    }

                    // An end year before 2000, which includes the default DateTime of year 1,
                    // means the step has not ended and counts as active.
                    bool isActiveStep = processStep.End.Year < 2000;

                    ProgressChainItem item = new ProgressChainItem
                    {
                        ImageUrl = visualstep == null ? "/WM/Images/Icons/64x64/gears.png" : visualstep.Image,
                        Title = visualstep == null ? processStep.Name : visualstep.Name,

                        IsActiveStep = isActiveStep,
                        Text1 = isActiveStep ? inProgressStepLabel : finishedStepLabel, // Ausgeführt | in Bearbeitung
                        Text2 = string.IsNullOrEmpty(processStep.Summary) ? processStep.Name : processStep.Summary // "Pending on task " or step naam
                    };
                    // Only the last active step stays active: an earlier active item is turned
                    // back to finished, so open steps A then B leave only B marked.
                    if (isActiveStep)
                    {
                        if (currentActiveStep != null)
                        {
                            currentActiveStep.IsActiveStep = false;
                            currentActiveStep.Text1 = finishedStepLabel; // finished
                        }
                        currentActiveStep = item;
                    }
                    steps.Add(item);
                }

                // Create steps from yet unstarted steps
                if (allVisualSteps != null)
                {
                    // Visual steps are in position order. With A, B, C, D and the last mapped step
                    // B, A and B are skipped and C and D are appended as not started. If no
                    // recorded step had a visual step, all four are appended; if the recorded id
                    // is not among them, none is.
                    bool foundCurStep = cntVisuliastionStep != Guid.Empty;
                    foreach (WorkflowVisualStepInfo visualStep in allVisualSteps)
                    {
                        if (foundCurStep)
                        {
                            foundCurStep = visualStep.Id != cntVisuliastionStep;
                        }
                        else
                            steps.Add(new ProgressChainItem
                            {
                                ImageUrl = visualStep.Image,
                                Title = visualStep.Name,
                                IsActiveStep = false,
                                Text1 = notStartedStepLabel
                            });
                    }
                }
            }
            return steps.ToArray();
        }

        /// <summary>
        /// Gets the visualization steps.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="workflowVersionId"></param>
        /// <param name="workflowStepId"></param>
        /// <returns></returns>
        private static WorkflowVisualStepInfo[] GetWorkflowVersionSteps(Guid workflowId, Guid workflowVersionId, Guid workflowStepId)
        {
            // Builds the where clause from whichever ids are non-empty, joining the conditions
            // with AND.
            string select = string.Empty;

            if (workflowVersionId != Guid.Empty)
            {
                select = string.Format("Version = '{0}'", workflowVersionId);
            }

            if (workflowId != Guid.Empty)
            {
                if (select.Length > 0)
                {
                    select += " AND ";
                }

                select += string.Format("[Expression-ObjectID] = '{0}'", workflowId);
            }

            // Matches every step row whose version also holds a step with the given id, which
            // yields the full step list of that step's version.
            if (workflowStepId != Guid.Empty)
            {
                if (select.Length > 0)
                {
                    select += " AND ";
                }

                select +=
                    string.Format(
                        "EXISTS(SUBQUERY(PLSLXamlComponentClassStep AS S1, S1.ID, S1.Version = base.Version and S1.ID = '{0}'))",
                        workflowStepId);
            }
            FragmentRequestBase frq = new FragmentRequestBase("PLSLXamlComponentClassStep", ColumnSelectOption.Id,
                "Position, ID, Name, Image, Version") { Where = @select };
            // Position ascending is the order the progress chain relies on when it skips the steps
            // up to the current one.
            frq.AddExtension(new FragmentRequestExtensionOrdered(-1, 0, "Position", "ASC"));
            frq.Load();

            // Returns an empty array rather than null when nothing matches. Position and Version
            // are unboxed directly, so those columns must hold int and Guid values.
            if (frq.DataSet.Tables[0].Rows.Count > 0)
            {
                var rows = frq.DataSet.Tables[0].Rows.Cast<DataRow>().ToArray();
                rows = AdjustImagePathes(rows, "Image");
                var items = new WorkflowVisualStepInfo[rows.Length];

                int i = 0;
                foreach (DataRow row in rows)
                {
                    items[i] = new WorkflowVisualStepInfo
                    {
                        Id = (Guid) row["ID"],
                        Name = row["Name"].ToString(),
                        Position = (int) row["Position"],
                        Image = row["Image"].ToString(),
                        Version = (Guid)row["Version"]
                    };

                    i++;
                }

                return items;
            }

            return new WorkflowVisualStepInfo[0];
        }

        /// <summary>
        /// Rewrites in place each row whose image value is a string starting with Icons/ in any
        /// case, for example Icons/a.png becomes /WM/Images/Icons/a.png. The value is written to
        /// the Image column, which both callers pass.
        /// </summary>
        private static DataRow[] AdjustImagePathes(DataRow[] rows, String imageColumn)
        {
            if (rows.Length != 0)
            {
                foreach (var dataRow in rows.Where(dataRow => dataRow[imageColumn] is string && dataRow[imageColumn].ToString().StartsWith("Icons/", StringComparison.InvariantCultureIgnoreCase)))
                {
                    dataRow["Image"] = "/WM/Images/" + dataRow[imageColumn]?.ToString();
                }
            }

            return rows;
        }

        /// <summary>
        /// Gets the workflow version steps for specified version in <see cref="ProcessTrackingInfo"/>.
        /// </summary>
        /// <param name="workflowStepId"></param>
        /// <returns></returns>
        public static WorkflowVisualStepInfo[] GetWorkflowVersionSteps(Guid workflowStepId)
        {
            // With workflow and version empty, only the step subquery filters, so this returns all
            // steps of the version that contains workflowStepId, ordered by position.
            return GetWorkflowVersionSteps(Guid.Empty, Guid.Empty, workflowStepId);
        }

        /// <summary>
        /// Gets the visualization steps.
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static ProcessVisualizationStep[] GetVisualizationGroupSteps(int step)
        {
			// All pickup rows are read into a table, and the row whose Value equals step
			// identifies the step group.
			DataTable visualizationSteps = PickupBroker.Instance.GetPickupAllDataTable("SVCWorkflowPickupVisualizationStep");
            DataRow[] stepGroup = visualizationSteps.Select("Value = " + step);
            DataRow[] rows = new DataRow[0];

            // When the pickup table has no row for this value, the data layer is queried directly
            // for rows sharing that value's step group, ordered by Position then Value. If that
            // query also finds nothing, an InvalidOperationException names the value.
            if (stepGroup.Length == 0)
            {
				FragmentRequestBase frq = new FragmentRequestBase("SVCWorkflowPickupVisualizationStep", ColumnSelectOption.All) { Where = string.Format("EXISTS(SUBQUERY(SVCWorkflowPickupVisualizationStep AS VS, VS.ID,  VS.Value = {0} AND base.StepGroup = VS.StepGroup))", step) };
                frq.AddExtension(new FragmentRequestExtensionOrdered(-1, 0, "Position", "ASC", "Value", "ASC"));
                frq.Load();

                if (frq.DataSet.Tables[0].Rows.Count == 0)
                {
                    throw new InvalidOperationException(string.Format("Pickup SVCWorkflowPickupVisualizationStep does not contain data with value {0}", step));
                }

                rows = frq.DataSet.Tables[0].Rows.Cast<DataRow>().ToArray();
            }
            else
            {
                // StepGroup must be a boxed int; otherwise, such as for DBNull, rows stays empty
                // and an empty array is returned. Value 3 in group 2, for example, returns every
                // row of group 2 sorted by Position, then Value.
                if (stepGroup[0]["StepGroup"] is int)
                {
                    rows = visualizationSteps.Select("StepGroup = " + stepGroup[0]["StepGroup"], "Position ASC, Value ASC");
                }
            }

            rows = AdjustImagePathes(rows, "Image");

            var items = new ProcessVisualizationStep[rows.Length];

            int i = 0;
            foreach (DataRow row in rows)
            {
                // Name comes from DisplayExpression and PickupValue from Value, which must hold an
                // int for the unboxing cast.
                items[i] = new ProcessVisualizationStep
                {
                    Id = (Guid) row["ID"],
                    Name = row["DisplayExpression"].ToString(),
                    Position = ConvertHelper.ParseInt(row["Position"], 0),
                    Image = row["Image"].ToString(),
                    PickupValue = (int) row["Value"]
                };

                i++;
            }

            return items;
        }

        #endregion
    }

    /// <summary>
    /// Visual step that also keeps the pickup Value of the row it was read from.
    /// </summary>
    public class ProcessVisualizationStep : WorkflowVisualStepInfo
    {
        public int PickupValue { get; set; }
    }
}
