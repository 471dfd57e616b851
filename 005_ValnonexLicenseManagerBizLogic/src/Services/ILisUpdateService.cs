using System;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// The catalogue (LIS) update exchange.
    /// </summary>
    public interface ILisUpdateService
    {
    }
}
