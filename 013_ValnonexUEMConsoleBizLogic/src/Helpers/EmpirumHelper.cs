/*
 * Builds the CoreObject that describes a parent object for the Empirum core service, so that
 * callers can name the group a relation belongs to. An assignment group becomes an object of type
 * Group, tagged with a GroupType custom property whose value is AssignmentGroup.
 */
using Valnonex.UEMConsole.Common.EmpirumCoreService;
using Valnonex.UEMConsole.Common.Models.Enums;
using System;
using System.Collections.Generic;

namespace Valnonex.UEMConsole.BizLogic.Helpers
{
    internal class EmpirumHelper
    {
        public static CoreObject GetParentObject(object idParent, ModelType parentType)
        {
            switch (parentType)
            {
                case ModelType.ASSIGNMENTGROUP:
                    CoreObject parentObject = new CoreObject();
                    Dictionary<string, String> customProp = new Dictionary<string, string>();
                    customProp.Add("GroupType", "AssignmentGroup");
                    parentObject.ObjectId = idParent.ToString();
                    parentObject.ObjectType = "Group";
                    parentObject.CustomProps = customProp;
                    return parentObject;

                // Any parent type other than ASSIGNMENTGROUP throws, so callers must pass only
                // that type.
                default:
                    throw new Exception("It doesn't recognize parent for this relation.");
            }
        }
    }
}
