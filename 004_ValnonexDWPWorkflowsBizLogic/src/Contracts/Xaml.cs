using System;
using Valnonex.DWP.Workflows.Contracts.NewDocument;

namespace Valnonex.DWP.Workflows.Contracts.Xaml
{
    /// <summary>What a released flow is registered as: a XAML workflow component (new, or a new version of the existing one).</summary>
    public class RegisterXamlInfo
    {
        /// <summary>The component of an earlier release; null for the first.</summary>
        public Guid? Id { get; set; }
        public string Title { get; set; }
        public string Xaml { get; set; }
        public int IntegrationContext { get; set; }
        public Guid Category { get; set; }
        public string Icon { get; set; }
        public bool IsMajorVersion { get; set; }
        public int? MajorVersion { get; set; }
        public int? MinorVersion { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>Turns a flow document into the XAML of a WF4 flowchart.</summary>
    public interface IXamlBuilder
    {
        string Build(string name, FlowDocument document);
    }

    /// <summary>Registers the XAML of a release with the workflow repository.</summary>
    public interface IXamlStoreService
    {
        (Guid ObjectId, Guid ExpressionObjectId, Guid PackageId, int CurrentVersionMajor, int CurrentVersionMinor) RegisterXamlVersion(RegisterXamlInfo registerInfo);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Trigger
{
    using Valnonex.ComplianceRules.BizLogic.Entities;
    using Valnonex.DWP.Workflows.Contracts.NewDocument;

    /// <summary>Writes a trigger condition as the condition clauses of a compliance rule.</summary>
    public interface IComplianceRuleConditionsBuilder
    {
        void BuildConditionClauses(ConditionItem condition, ComplianceRuleRecord rule, int initialOrder = 0);
    }
}
