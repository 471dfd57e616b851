// Stand-in for the application platform: the legacy licence-management engine's attribute name/value list.
using System;
using System.Collections.Generic;

namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class NameValueCollection : Dictionary<string, object>
    {
        public NameValueCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
