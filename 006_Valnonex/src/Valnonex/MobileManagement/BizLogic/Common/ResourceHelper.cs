/*
 * Gives this assembly's code one shared resource helper, bound to this class's type, for looking
 * up formatted resource strings by key.
 */
using Valnonex.Resources;
using System;

namespace Valnonex.MobileManagement.BizLogic.Common
{
    internal static class ResourceHelper
    {
        static readonly Type _type = typeof(ResourceHelper);
        static readonly ResHelper _helper = GRM.GetHelper(_type);

        public static string GetAssemblyString(string key, params object[] args)
        {
            return _helper.GetAsmString(key, args);
        }
    }
}
