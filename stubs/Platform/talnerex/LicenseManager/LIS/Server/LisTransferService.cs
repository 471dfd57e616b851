// Stand-in for the application platform: the catalogue (LIS) server's transfer of update packages and user data
// (the catalogue is a licensed product: the licensing stand-in refuses its certificate, so no transfer passes).
using System;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.Licensing;

using talnerex.LicenseManager.LIS.Common.DataContracts;

namespace talnerex.LicenseManager.LIS.Server
{
    public class LisTransferService
    {
        public void UploadUpdates(UpdatePackage package) => CheckSession(package.SessionId);

        public UpdatePackage DownloadUserData(UserDataContext context)
        {
            CheckSession(context.SessionId);
            return null;
        }

        public int AcknowledgeUserData(UserDataContext context)
        {
            CheckSession(context.SessionId);
            return 0;
        }

        private static void CheckSession(string sessionId)
        {
            if (!SessionManager.Instance.IsOpen(sessionId))
                throw new InvalidOperationException("Unknown LIS session " + sessionId + ".");
            if (!LisCatalog.Instance.IsLisCertificateValid())
                throw new CertificateInvalidException("The LIS certificate is not valid.", null);
        }
    }
}
