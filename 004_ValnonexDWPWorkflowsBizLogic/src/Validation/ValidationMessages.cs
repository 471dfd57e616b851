/*
 * Holds fixed Guid identifiers for validation messages, grouped by blank lines into required
 * values, required flow elements, invalid references, and one condition case. The class is
 * internal, so only this assembly can use the identifiers.
 */
using System;

#pragma warning disable 1591
namespace Valnonex.DWP.Workflows.BizLogic.Validation
{
    internal static class ValidationMessages
    {
        /// <summary>
        /// The fields are static readonly rather than const because a Guid cannot be a C# constant.
        /// The values are identifiers, so changing one changes what any code comparing against it
        /// will match.
        /// </summary>
        public static readonly Guid NoRequiredGroupValues = new Guid("1a7898a7-cd47-4dca-9c2b-3c6a5ff9d4a0");
        public static readonly Guid NoRequiredValue = new Guid("94ddda45-f645-485e-84ba-f695cdcce5b6");

        /// <summary>
        /// These four identifiers form the required-element group; each value must stay distinct
        /// from every other field for equality checks to tell them apart.
        /// </summary>
        public static readonly Guid ThenActionRequired = new Guid("18ef1c7f-205f-457e-b4c9-50395f106bc3");
        public static readonly Guid ConditionRequired = new Guid("183f1c7f-255f-457e-84c9-50195f106bc3");
        public static readonly Guid ParallelActionRequired = new Guid("6780a9d9-8dfa-4757-b250-8593c15ca1ab");
        public static readonly Guid ActionRequired = new Guid("58058dea-9dfa-4247-acc2-3f8337e23e59");

        /// <summary>
        /// This group covers reference and position problems; new identifiers need fresh unique
        /// values rather than edits to existing ones.
        /// </summary>
        public static readonly Guid InvalidObjectReference = new Guid("dca2868e-77b5-4a2c-9017-99cf53106c71");
        public static readonly Guid InvalidDynamicExpressionExpectedObjectTypes = new Guid("a4b1584b-5ee7-465a-9d0b-d604dae5d39b");
        public static readonly Guid InvalidDynamicExpressionRelationReference = new Guid("23445f68-d8c4-4129-a035-e3de55b04f44");
        public static readonly Guid InvalidInputReferencedActionOutputChanged = new Guid("28a56599-0d72-405e-9078-d5e0160bb786");
        public static readonly Guid InvalidActionPosition = new Guid("ca6193a1-0d83-448c-aa42-2e343569f85b");
        public static readonly Guid InvalidSingleValueReferenceToMultipleValue = new Guid("5f828979-fd4e-4a43-aaed-2cf12c3caa32");

        public static readonly Guid CoRuConditionNestedPropertiesNotSupported = new Guid("388f5a5a-67e9-4f87-89f7-9be6c532b3ec");
    }
}
#pragma warning restore 1591
