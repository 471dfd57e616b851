using System;
using System.Collections.Generic;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// The notification of a catalogue (LIS) update.
    /// </summary>
    public interface ILisUpdateNotificationService
    {
        Guid StartOperation(Guid configObjId);

        void ReportProgress(LisUpdateProgressChangedInfo progressInfo);
    }
}
