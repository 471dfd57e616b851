/*
 * Fetches the document list of a software object's license library from a remote license server,
 * and downloads single documents from that server. GetLicenseLibrary checks the certificate and
 * loads the template row linked to the software object. It reads the template's LicenseLibrary
 * value, sends a GET to the library address and parses the JSON reply into DocumentInfo entries.
 * Results and handled failures are wrapped in SoftwareLibraryInfo with a status code and message.
 * Every request is built by CreateLibraryRequest, which adds the certificate ID header, against
 * the base address that GetLisLibraryUri derives from configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.DataLayer.Persistence;
using Valnonex.DataProcessing.Core;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence;
using Newtonsoft.Json;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.LicenseManager.LIS.Common.DataContracts;
using talnerex.SPS.DataLayer;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    internal class SoftwareLibraryService : ISoftwareLibraryService
	{
        public SoftwareLibraryInfo GetLicenseLibrary(Guid softwareObjId)
	    {
            // A failed certificate check returns null instead of a SoftwareLibraryInfo, so callers
            // must handle null as well as the response codes.
            if (!LisCatalog.Instance.IsLisCertificateValid()) return null;

	        var template = GetTemplate(softwareObjId);
	        if (template == null)
	        {
	            return CreateLibraryInfo(null, HttpStatusCode.NotFound, "NotFound");
	        }

	        var templateLibraryId = GetTemplateLibraryId(template);
	        // A template without a library is not an error: it yields an empty document array with
	        // OK, the same result as a 404 from the server.
	        if (string.IsNullOrEmpty(templateLibraryId))
	        {
	            return CreateLibraryInfo(new DocumentInfo[0], HttpStatusCode.OK, "OK");
	        }

            try
            {
                return GetLicenseLibraryResponse(templateLibraryId);
            }
            catch (WebException ex)
            {
                // Only WebException is mapped here; other exceptions, such as JSON errors from
                // ParseLisLibraryResponse, reach the caller.
                return CreateErrorResponse(ex);
            }
	    }

        public byte[] DownloadLibraryDocument(string uri, string fileName)
        {
            // The library address given by the caller is used, else the configured one. fileName is
            // inserted without escaping.
            uri = $"{(string.IsNullOrEmpty(uri) ? GetLisLibraryUri().AbsoluteUri : uri.TrimEnd('/'))}/sdocuments/file/?fileName={fileName}";
            // There is no try/catch here, so a WebException from GetResponse reaches the caller,
            // while a response with a status other than 200 or 201 gives null.
            var request = CreateLibraryRequest(uri);
            // SecurityProtocol is process-wide; OR-ing adds these TLS versions without removing
            // any already enabled, and it must happen before GetResponse.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // NoContent stays as the status when the response is not an HttpWebResponse, which
            // leads to the null result.
            HttpStatusCode status = HttpStatusCode.NoContent;

            using (var response = request.GetResponse())
            {

                var httpWebResponse = response as HttpWebResponse;
                if (httpWebResponse != null)
                {
                    status = httpWebResponse.StatusCode;
                }
                
                if (status == HttpStatusCode.OK || status == HttpStatusCode.Created)
                {

                    var stream = response.GetResponseStream();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        return ms.ToArray();
                    }

                }
            }

            return null;
        }

	    private SoftwareLibraryInfo GetLicenseLibraryResponse(string templateLibraryId)
	    {
            // The base already ends in api/libraryinfo, so the library ID becomes the last segment
            // after sdocuments.
            var uri = $"{GetLisLibraryUri().AbsoluteUri}/sdocuments/{templateLibraryId}";
            var request = CreateLibraryRequest(uri);

	        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
	        HttpStatusCode status = HttpStatusCode.NoContent;

	        using (var response = request.GetResponse())
	        {
	            var httpWebResponse = response as HttpWebResponse;
	            if (httpWebResponse != null)
	            {
	                status = httpWebResponse.StatusCode;
	            }

	            // The body is read whatever the status, so that a non-OK body can become the
	            // ResponseMessage.
	            var returnedObject = string.Empty;
	            var stream = response.GetResponseStream();
	            if (stream != null)
	            {
	                using (StreamReader reader = new StreamReader(stream))
	                {
	                    returnedObject = reader.ReadToEnd();
	                }
	            }

                // HttpWebRequest.GetResponse throws for error statuses, so a non-OK status
                // reaching this point is a success code such as 204, whose raw body is returned as
                // the message.
                return status == HttpStatusCode.OK
                    ? CreateLibraryInfo(ParseLisLibraryResponse(returnedObject), HttpStatusCode.OK, "OK")
                    : CreateLibraryInfo(null, status, returnedObject);
	        }
	    }

        private SoftwareLibraryInfo CreateErrorResponse(WebException ex)
	    {
	        var responseCodeEx = ex.Response as HttpWebResponse;
	        // With no HTTP response, such as a timeout or name-resolution failure, the code is
	        // taken as 500, which falls into the throwing default case.
	        var responseCode = (HttpStatusCode) ((responseCodeEx != null) ? (int) responseCodeEx.StatusCode : 500);

            switch (responseCode)
	        {
                case HttpStatusCode.Unauthorized:
	            case HttpStatusCode.Forbidden:
	            case HttpStatusCode.NotFound:
                    break;

                default:
                    // Any status other than 401, 403 or 404 is rethrown as PandoraException with
                    // the WebException's message.
                    throw new PandoraException(ex.Message);
	        }

	        if (responseCode == HttpStatusCode.NotFound)
	        {
	            return CreateLibraryInfo(new DocumentInfo[0], HttpStatusCode.OK, "OK");
	        }

	        // 401 and 403 are returned with their code and the server's status description, with
	        // Documents left null.
	        return CreateLibraryInfo(null, responseCode, responseCodeEx?.StatusDescription);
	    }

        private DataRow GetTemplate(Guid softwareObjId)
	    {
	        var templatesTable = FragmentRequestBase.SimpleLoad(SPSDataEngineSchemaReader.ClassGetIDFromName("LISSoftwareProductClassBase"), "LicenseLibrary",
	            $"ID in (SubQuery(SPSSoftwareClassBase as SC, base.ID, SC.Template = base.ID and SC.[Expression-ObjectID]='{softwareObjId}'))");
	        // Zero or several matching templates both give null, which GetLicenseLibrary reports
	        // as NotFound.
	        return templatesTable.Rows.Count == 1 ? templatesTable.Rows[0] : null;
	    }

	    private string GetTemplateLibraryId(DataRow template)
	    {
            // A missing or unparsable LicenseLibrary value becomes an empty string, which counts
            // as having no library.
            return template == null ? null : ConvertHelper.ParseString(template["LicenseLibrary"], string.Empty);
	    }

	    private SoftwareLibraryInfo CreateLibraryInfo(DocumentInfo[] documents, HttpStatusCode responseCode, string responseMessage)
	    {
	        return new SoftwareLibraryInfo
	        {
	            Documents = documents,
	            ResponseCode = responseCode,
	            ResponseMessage = responseMessage
	        };
	    }

        /// <summary>
        /// Each array element needs the Author, FileName, Format, Issued and Title keys, because
        /// the dictionary indexer throws for a missing key. A present but unparsable value falls
        /// back to an empty string or DateTime.MinValue.
        /// </summary>
        private DocumentInfo[] ParseLisLibraryResponse(string response)
	    {
            Dictionary<string, object>[] objects = JsonConvert.DeserializeObject<Dictionary<string, object>[]>(response);
	        var url = $"{GetLisLibraryUri()}/file";

	        var result = new List<DocumentInfo>();
	        for (int i = 0; i < objects.Length; i++)
	        {
	            var currentDoc = objects[i];

	            var doc = new DocumentInfo
	            {
	                Author = ConvertHelper.ParseString(currentDoc["Author"], string.Empty),
	                FileName = ConvertHelper.ParseString(currentDoc["FileName"], string.Empty),
	                Format = ConvertHelper.ParseString(currentDoc["Format"], string.Empty),
	                Issued = ConvertHelper.ParseDateTime(currentDoc["Issued"], DateTime.MinValue),
	                Title = ConvertHelper.ParseString(currentDoc["Title"], string.Empty)
	            };

	            result.Add(doc);
	        }

	        return result.ToArray();
	    }

        private Uri GetLisLibraryUri()
	    {
	        var licenseServerUri = ConfigHelper.GetLisServerHostUrl();
	        var uriPath = "api/libraryinfo";

	        Uri uri;
	        // The relative path is resolved against the configured base. A base ending in /lis
	        // gives /api/libraryinfo, while /lis/ gives /lis/api/libraryinfo. A malformed host
	        // string makes new Uri throw before TryCreate is reached.
	        if (!Uri.TryCreate(new Uri(licenseServerUri), uriPath, out uri))
	        {
	            throw new UriFormatException($"Invalid URI '{licenseServerUri}'");
	        }
	        return uri;
	    }

        private HttpWebRequest CreateLibraryRequest(string uri)
	    {
            var request = (HttpWebRequest)WebRequest.Create(uri);

	        // KeepAlive false closes the connection after each request.
	        request.KeepAlive = false;
	        request.ContentType = "application/json; charset=utf-8";
	        request.Method = "GET";
	        request.Headers.Add("LISCertificateID", LisCatalog.Instance.GetLisCertificateId());

	        return request;
	    }

	}
}
