/*
 * Reports failed service calls. It builds a per-service message from resources, logs it with the
 * exception, and publishes it to the information bar as an error.
 */
using System;
using talnerex.SPS.Instrumentation;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.Controls;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.Services
{
	public static class ServiceClientHelper
	{
		public static void HandleServiceException(string serviceName, Exception e)
		{
			string errorMessage = GetErrorMessage(serviceName);

			_log.Error(errorMessage, e);

			// The shown text puts the exception message directly after the formatted resource
			// message, with no separator added here.
			InformationHandler.Instance.Publish(new InformationBarViewModel()
			{
				DisplayError = true,
				InformationShortMessage = errorMessage + e.Message,
				InfoType = InformationTypeEnum.Error
			});
		}

		public static string GetErrorMessage(string serviceName)
		{
			// A null or empty name uses the resource default. Otherwise the name is quoted, for
			// example 'ObjectService'.
			string serviceNamePart = string.IsNullOrEmpty(serviceName) ? Resources.DefaultServiceName : $"'{serviceName}'";
			return string.Format(Resources.ServiceCallFailedMessage, serviceNamePart);
		}

		private static readonly ILogger _log = LoggerManager.GetLog();
	}
}
