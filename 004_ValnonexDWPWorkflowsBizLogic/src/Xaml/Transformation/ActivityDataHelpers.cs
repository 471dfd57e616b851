/*
 * Adds an extension method that turns a flow action property description into an activity property
 * description by projecting it onto ActivityPropertyInfo.
 */
using Valnonex.Common.DomainModel;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using System.Security.Cryptography;

namespace Valnonex.DWP.Workflows.BizLogic.Xaml.Transformation
{
    public static class ActivityDataHelpers
    {
        public static ActivityPropertyInfo ToActivityPropertyInfo(this FlowActionPropertyInfo flowActionPropertyInfo) => flowActionPropertyInfo.ProjectedAs<ActivityPropertyInfo>();
    }
}
