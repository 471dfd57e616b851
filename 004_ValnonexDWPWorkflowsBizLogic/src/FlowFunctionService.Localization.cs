/*
 * Supplies the function localization, read straight from the function repository or, when a cache
 * is set, through that cache under one fixed key.
 */
using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.DWP.Workflows.BizLogic
{
    public partial class FlowFunctionService
    {
        private Dictionary<Guid, LocalizationDataAttribute[]> GetFunctionsLocalization() =>
            _functionsLocalizationCache == null
                ? _repoFlowFunction.GetFunctionsSchemaLocalization()
                : _functionsLocalizationCache.AddOrGetExisting(FunctionsLocalizationCacheKey, _repoFlowFunction.GetFunctionsSchemaLocalization);
    }
}
