/*
 * Declares one action taking a theme id, a web application path and optional string parameters.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IThemePostApply
    {
        void Action(Guid themeId, string webAppPath , IDictionary<string, string> themeParameters = null);
    }
}
