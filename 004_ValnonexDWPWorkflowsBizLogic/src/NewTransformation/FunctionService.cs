/*
 * Looks up workflow functions by name and expands a function call into code text. GetFunctionValue
 * fills a missing descriptor through GetFunction. It then replaces each parameter name in the
 * descriptor's code with the text built by GetFunctionParameterValue, and can convert the result
 * to a string through the syntax service. The name map is loaded from the repository through a
 * cache created with a ten-minute span.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.RepositoryContracts;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    public class FunctionService : IFunctionService
    {
        private readonly IFlowFunctionRepository functionRepository;
        private readonly ISyntaxService syntaxService;
        private readonly ICollectionCache<bool, IDictionary<string, FlowFunctionFullInfo>> _functionCache;

        public FunctionService(IFlowFunctionRepository functionRepository, ICacheProvider cacheProvider, ISyntaxService syntaxService)
        {
            this.functionRepository = functionRepository;
            this.syntaxService = syntaxService;
            _functionCache = cacheProvider.Create<bool, IDictionary<string, FlowFunctionFullInfo>>("functionCache", TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// The whole map sits under the single key true. Unnamed functions are dropped, and names
        /// differing only by case keep the first one. Keys keep their original casing with the
        /// default comparer, so lookups are case-sensitive.
        /// </summary>
        private IDictionary<string, FlowFunctionFullInfo> Functions => _functionCache.AddOrGetExisting(true,
            () => functionRepository.GetFunctions().Where(f => f.Name.IsNotEmpty())
                .DistinctBy(f => f.Name.ToUpperInvariant())
                .ToDictionary(f => f.Name));

        /// <summary>
        /// Returns null for unknown names.
        /// </summary>
        public FlowFunctionFullInfo GetFunction(string name) =>
            Functions.TryGetValue(name, out var function) ? function : null;

        public string GetFunctionValue(FunctionValue function, bool asString = false)
        {
            function.Descriptor ??= GetFunction(function.Name);
            // Parameters are applied in order, each matched as a whole word ignoring case, so code
            // "x + 1" with x set to 5 becomes "5 + 1".
            var fullCode = function.Parameters.Aggregate(function.Descriptor.Code,
                (current, functionParameter) => Regex.Replace(current, functionParameter.Name.Wrap(@"\b"),
                    GetFunctionParameterValue(functionParameter), RegexOptions.IgnoreCase));

            // Converts only when a string is requested and the return type isn't already String.
            return asString && function.Descriptor.ReturnType.DataType != ParameterDataType.String
                ? syntaxService.ToString(fullCode,
                    function.Descriptor.ReturnType.DataType.ToMostSuitableType(false))
                : fullCode;
        }


        private string GetFunctionParameterValue(FunctionParameter functionParameter)
        {
            // Only the first raw value is considered.
            var eValue = functionParameter.RawValue.FirstOrDefault()?.Value;
            var eVariableName = eValue?.VariableName;
            // A variable name takes precedence over any static value.
            if (eVariableName.IsNotEmpty())
            {
                return eVariableName;
            }

            var value = (eValue?.StaticValue?.Value ?? eValue?.Value)?.ToString();
            // Integers, doubles, file names and booleans go in as-is, dates inside DateTime.Parse,
            // and other types quoted; an empty value yields the syntax service's null literal.
            return value.IsNotEmpty() ? eValue?.Type switch
            {
                ParameterDataType.Integer or ParameterDataType.Double or ParameterDataType.FileName or ParameterDataType.Boolean =>value,
                ParameterDataType.DateTime => $"DateTime.Parse({value.WrapWithQuotes()})",
                _ => value.EscapeVbQuotes().WrapWithQuotes()
            } : syntaxService.NullValue;
        }
    }
}
