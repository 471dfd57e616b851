/*
 * Fetches a file through a service connection's "DownloadFile" operation and returns the response
 * body as a stream, after checking the body's media type against the types the caller allows.
 * Operation failures are reduced to their innermost message, and unsuccessful responses are
 * logged; both are thrown as ServiceConnectionException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Web;
using Valnonex.Common;
using Valnonex.ServiceConnection.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.ServiceContracts;
using Valnonex.ServiceConnection.BizLogic.Operations;

namespace Valnonex.ServiceRepository.BizLogic.Services
{
	public class ServiceConnectionService : IServiceConnectionService
	{
		private readonly ILog _log;

		private readonly IServiceConnectionOperationProvider _operationProvider;

		public ServiceConnectionService(IServiceConnectionOperationProvider operationProvider, ILog log)
		{
			_operationProvider = operationProvider;
			_log = log;
		}

		/// <summary>
		/// Downloads the file.
		/// </summary>
		/// <param name="fileLink">The file link.</param>
		/// <param name="connectionId">The connection id.</param>
		/// <param name="supportedMimeTypes">Comma separated string of ServiceConnectionMimeType list</param>
		/// <returns>
		/// <see cref="Stream"/>
		/// </returns>
		/// <exception cref="ServiceConnectionException">
		/// The file could not be retrieved or its format is not supported.
		/// </exception>
		public Stream FileDownload(string fileLink, Guid connectionId, string supportedMimeTypes)
		{
			// Names must match ServiceConnectionMimeType members exactly, since an unknown name
			// makes Enum.Parse throw before any download. A null or empty string gives an empty
			// list, which leaves only application/octet-stream acceptable.
			var supportedMimeList = !string.IsNullOrEmpty(supportedMimeTypes) ? supportedMimeTypes.Split(',').Select(s => (ServiceConnectionMimeType)Enum.Parse(typeof(ServiceConnectionMimeType), s)).ToList() : new List<ServiceConnectionMimeType>();

			System.Net.Http.HttpResponseMessage result;
			try
			{
				var operation = (DownloadFileOperation)_operationProvider.GetOperation("DownloadFile");
				result = operation.Execute(connectionId, fileLink).Response;
			}
			catch (Exception ex)
			{
				// Only the innermost exception's message survives into the rethrown
				// ServiceConnectionException.
				while (ex.InnerException != null)
				{
					ex = ex.InnerException;
				}
				throw new ServiceConnectionException(ex.Message);
			}

			var stream = GetFileStream(result, supportedMimeList);

			var wce = WebOperationContext.Current;
			if (wce != null)
			{
				wce.OutgoingResponse.ContentType = "application/x-msdownload";
				wce.OutgoingResponse.ContentLength = stream.Length;
			}
			return stream;
		}

		/// <summary>
		/// A null response becomes FileNotFoundException. A non-success response is logged with its
		/// reason and body, then thrown with its status code.
		/// </summary>
		private Stream GetFileStream(System.Net.Http.HttpResponseMessage response, List<ServiceConnectionMimeType> supportedMimeTypes)
		{
			if (response != null)
			{
				if (response.IsSuccessStatusCode)
				{
					// Allowed types are compared by their Description text. A response without a
					// Content-Type header yields null, which matches neither test, so it is
					// rejected.
					if (!supportedMimeTypes.Select(v => GetEnumDescription(v)).Contains(response.Content.Headers.ContentType?.MediaType) &&
						response.Content.Headers.ContentType?.MediaType != "application/octet-stream")
					{
						throw new ServiceConnectionException("'" + response.Content.Headers.ContentType?.MediaType + "' is not supported file format!");
					}
					// The stream is obtained by blocking on the async read.
					return response.Content.ReadAsStreamAsync().Result;
				}
				var responseBody = response.ReasonPhrase + ":" + response.Content.ReadAsStringAsync().Result;
				_log.Warning(responseBody);
				throw new ServiceConnectionException(response.StatusCode, responseBody);
			}

			throw new FileNotFoundException();
		}

		/// <summary>
		/// Returns the member's DescriptionAttribute text when it has one, otherwise the member
		/// name.
		/// </summary>
		public static string GetEnumDescription(Enum value)
		{
			FieldInfo fi = value.GetType().GetField(value.ToString());

			if (fi.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes && attributes.Any())
			{
				return attributes.First().Description;
			}

			return value.ToString();
		}
	}
}
