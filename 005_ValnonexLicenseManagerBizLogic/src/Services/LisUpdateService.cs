/*
 * Server-side endpoints for an LIS online update. They report catalog data (last update,
 * certificate, product versions) under the business-logic security context and open and close
 * sessions through the SessionManager singleton. Package uploads and user-data downloads and
 * acknowledgements go to a new LisTransferService per call. The session string returned by
 * OpenSession is what the other calls pass along.
 */
using System.IO;
using talnerex.LicenseManager.LIS.Common.DataContracts;
using talnerex.LicenseManager.LIS.Server;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.Security;
using Valnonex.DataProcessing.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class LisUpdateService : ILisUpdateService
    {
        public LisUpdateRequestInfo GetLisUpdateRequestInfo()
        {
            using (new SpsBizLogicSecurityContext())
            {
                return new LisUpdateRequestInfo
                {
                    LastUpdateDate = LisCatalog.Instance.GetLastUpdateDate(),
                    CertificateId = LisCatalog.Instance.GetLisCertificateId(),
                    CurrentProductVersion = LisCatalog.Instance.GetCurrentProductVersion(),
                    TargetProductVersion = LisCatalog.Instance.GetTargetProductVersion()
                };
            }
        }

        public string OpenSession()
        {
            return SessionManager.Instance.OpenSession();
        }

     
        public void CloseSession(string sessionId)
        {
            SessionManager.Instance.CloseSession(sessionId);
        }

        /// <summary>
        /// Despite the name, the incoming stream is wrapped with its length and row count and
        /// passed to UploadUpdates; the stream is not disposed here.
        /// </summary>
        public void DownloadLisPackage(string sessionId, long length, int updatedRows, Stream data)
        {
            var service = new LisTransferService();
            var package = new UpdatePackage
            {
                SessionId = sessionId,
                Data = data,
                Length = length,
                UpdatedRows = updatedRows
            };

            service.UploadUpdates(package);
        }

        public LisUpdatePackage DownloadUserData(string sessionId, LisUserDataContext lisUserDataContext)
        {
            var service = new LisTransferService();
            // Copies the request fields, including SendFingerptints as spelled, into the transfer
            // service's context type.
            var package = service.DownloadUserData(new UserDataContext
            {
                SessionId = sessionId,
                Id = lisUserDataContext.Id,
                SendLicenses = lisUserDataContext.SendLicenses,
                SendFingerptints = lisUserDataContext.SendFingerptints
            });

            // The result is copied back into the contract type, carrying the caller's session ID.
            return new LisUpdatePackage
                       {
                           SessionId = sessionId,
                           Data = package.Data,
                           Length = package.Length,
                           UpdatedRows = package.UpdatedRows
                       };
        }

        public int AcknowledgeUserData(string sessionId, LisUserDataContext lisUserDataContext)
        {
            var service = new LisTransferService();

            // Returns whatever count the transfer service reports for the acknowledged data.
            return service.AcknowledgeUserData(new UserDataContext
                {
                    SessionId = sessionId,
                    Id = lisUserDataContext.Id,
                    SendLicenses = lisUserDataContext.SendLicenses,
                    SendFingerptints = lisUserDataContext.SendFingerptints
                });
        }
    }
}
