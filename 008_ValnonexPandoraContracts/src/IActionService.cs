using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Pandora.Contracts.Action;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Use to get dialog action data
    /// </summary>
    public interface IActionService
    {
        /// <summary>
        /// Gets actions visible in the context of a given context's objects and imports
        /// </summary>
        /// <param name="context">The actions context</param>
        /// <returns>Valid actions that are visible in the given context</returns>
        EntityActionInfo[] GetActions(ActionsContext context);

        /// <summary>
        /// Gets an action by its id
        /// </summary>
        /// <param name="actionId">The action id</param>
        /// <returns>The action or null if nonexistent</returns>
        ActionInfo GetAction(Guid actionId);

        /// <summary>
        /// Checks the action with the client commands
        /// </summary>
        /// <param name="actionId">The action to be checked</param>
        /// <param name="objects">The current objects</param>
        /// <returns>the object for the validation</returns>
        ActionCheckStatus CheckAction(Guid actionId, EntityObject[] objects);

        /// <summary>
        /// Clear the internal cache
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Returns all availble actions with custom reports folder id
        /// Valnonex.Xml.SearchReport
        /// </summary>
        /// <example>[{ "ObjectType": "Valnonex.Xml.SearchReport", "Id": "cb7342ef-c3e2-4aed-b0da-03c0e955b412", "Name": "New search report (Dynamic result)", "ExecutionType": { "Type": "Local" }, "Description": null, "Icon": "core.add_new_searchreport", "isCustom": false, "IsDisabled": false, "IsExactType": false, "IsSection": false, "PurposeType": 1, "ShowType": 1, "CustomReportsFolderId": "574eb9e3-3d90-4c96-b419-73ad57d1da0a" },</example>
        EntityActionInfo[] GetActionsWithCustomReportsFolder();

        /// <summary>
        /// Retrieve the check history
        /// </summary>
        /// <param name="cacheId">The asset are stored temporarly</param>
        /// <returns>The checked objects</returns>
        Guid[] GetCheckedObjectIds(Guid cacheId);
    }
}
