/*
 * Keeps an ordered list of alert parameters and adds a shortcut that builds a parameter from its
 * parts, appends it and returns it.
 */
namespace Valnonex.CUSTUtility.Core
{
    using System.Collections.Generic;
    using Valnonex.Contracts.Platform.Alerting;

    public class AlertParameterInfoList : List<AlertParameterInfo>
    {
        public AlertParameterInfo Add(string name, string value, bool isCustom = false)
        {
            var info = new AlertParameterInfo(name, value, isCustom);
            Add(info);
            return info;
        }
    }
}
