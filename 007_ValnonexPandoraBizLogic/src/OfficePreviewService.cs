/*
 * Builds a link that opens a stored file in the online Office viewer, and tests whether that
 * viewer can render the file. The link points the viewer at the file's embed endpoint on the given
 * host, authorised by a token that carries the file id.
 */
using Valnonex.Auth.Contracts.ApiToken;
using Valnonex.Pandora.Contracts;
using Valnonex.StorageService.Contracts;
using System;
using System.Net.Http;
using System.Security.Claims;

namespace Valnonex.Pandora.BizLogic
{
    public class OfficePreviewService : IOfficePreviewService
    {
        private readonly IApiTokenService apiTokenService;
        private readonly IStorageService storageService;

        public OfficePreviewService(IApiTokenService apiTokenService, IStorageService storageService)
        {
            this.apiTokenService = apiTokenService;
            this.storageService = storageService;
        }

        public string GetPreviewOfficeFileUrl(Guid fileId, string localHostName)
        {
            // The returned files are discarded; the call is made only for its effect before the
            // link is built.
            this.storageService.GetFiles(new[] { fileId });

            var claims = new[]
            {
                new Claim("FileId",fileId.ToString())
            };
            // The token carries only the file id claim. The whole inner URL, token included, is
            // escaped so it survives as one query value.
            var token = this.apiTokenService.CreateToken(claims, 1);
            return
                "https://view.officeapps.live.com/op/view.aspx?src="
                + Uri.EscapeDataString($"https://{localHostName}/m42Services/api/fileStorage/embed/{fileId}?token={token}");
        }

        public bool CanPreviewOfficeFile(Guid fileId, string localHostName)
        {
            return this.TryPreviewOfficeFile(fileId, localHostName);
        }

        private bool TryPreviewOfficeFile(Guid fileId, string localHostName)
        {
            try
            {
                var link = this.GetPreviewOfficeFileUrl(fileId,localHostName);
                using var httpClient = new HttpClient();
                // Fetches the viewer page synchronously, and an empty window title in that page is
                // taken as a failed render. Any exception, whether from storage, the token or
                // HTTP, also gives false.
                var result = httpClient.GetStringAsync(link).GetAwaiter().GetResult();
                return !result.Contains("_windowTitle = ''");
            }
            catch
            {
                return false;
            }
        }
    }
}
