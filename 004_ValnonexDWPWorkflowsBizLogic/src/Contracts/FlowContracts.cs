using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Validation;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.Contracts.DataContracts
{
    /// <summary>What a new flow is created with.</summary>
    public class FlowInfoBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A flow with its latest document (the draft over the released one).</summary>
    public class FlowInfo : FlowInfoBase
    {
        public Guid Id { get; set; }
        public string Document { get; set; }
        public int Status { get; set; }
        public bool HasIntermediateVersion { get; set; }
    }

    /// <summary>A flow with the XAML workflow it was released as.</summary>
    public class FlowXamlInfo : FlowInfo
    {
        public Guid? XamlId { get; set; }
        public Guid? XamlObjectId { get; set; }
        public Guid? XamlReleasedVersionId { get; set; }
        public int IntegrationContext { get; set; }
        public int? MajorVersion { get; set; }
        public int? MinorVersion { get; set; }
    }

    /// <summary>An edit of a flow: header, localized names and the draft document.</summary>
    public class FlowModel : FlowInfoBase
    {
        public string Document { get; set; }

        /// <summary>Translations of the flow's attributes (Name, Description).</summary>
        public LocalizationDataAttribute[] Localizations { get; set; }

        /// <summary>Translations of the flow's name.</summary>
        public LocalizationStringValue[] Translations { get; set; }
    }

    public class ReleaseFlowInfo
    {
        public bool IsMajorVersion { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>The result of a validation.</summary>
    public class FlowResult
    {
        public FlowResult(IEnumerable<IDocumentValidationResult> validationResults)
        {
            ValidationResults = validationResults?.ToArray() ?? Array.Empty<IDocumentValidationResult>();
        }

        public IDocumentValidationResult[] ValidationResults { get; }

        public bool IsValid => ValidationResults.Length == 0;
    }
}

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Validation
{
    using Valnonex.DWP.Workflows.Contracts.Document;

    public interface IDocumentValidationResult
    {
        string ActionId { get; }
        string PropertyTechnicalName { get; }
        string ErrorMessage { get; }
    }

    /// <summary>A validation error of an action (and property) of the document.</summary>
    public class DocumentActionValidationResult : ValidationResult, IDocumentValidationResult
    {
        public DocumentActionValidationResult(string actionId, string propertyTechnicalName, string errorMessage)
            : base(errorMessage, new[] { propertyTechnicalName })
        {
            ActionId = actionId;
            PropertyTechnicalName = propertyTechnicalName;
        }

        public string ActionId { get; }
        public string PropertyTechnicalName { get; }
    }

    /// <summary>What to validate: the document, one action or one property (ValidationTarget), and where it sits.</summary>
    public class DocumentValidationContext
    {
        public DocumentValidationContext(object validationTarget)
        {
            ValidationTarget = validationTarget;
        }

        public object ValidationTarget { get; }
        public FlowDocumentModel FlowDocument { get; set; }
        public FlowActionItemBase FlowAction { get; set; }
        public string PropertyTechnicalName { get; set; }
    }

    /// <summary>Validates one kind of document model (document, action, property).</summary>
    public interface IValidatorModelProvider
    {
        IEnumerable<ValidationResult> Validate(object model, ValidationContext validationContext);
    }

    public interface IValidatorModelProvider<in TModel> : IValidatorModelProvider
    {
        IEnumerable<ValidationResult> Validate(TModel model, ValidationContext validationContext);
    }
}
