/*
 * Builds the relative launch URL of the workflow studio application from settings, the current
 * user and culture, and the OAuth2 client configuration. The caller's token is stored in
 * WorkflowStudioTokenStorage, and only its ID goes into the URL; GetAuthToken turns the ID back
 * into the token. Guid.Empty stands for "no workflow" or "no instance".
 */
using System;

using Valnonex.Common;
using Valnonex.Hosting.Contracts.DependencyResolver;
using Valnonex.ServiceRepository.Contracts.Components;
using talnerex.SPS.Config;
using talnerex.SPS.Utility.GlobalConfiguration;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class WorkflowStudioUrlProvider : IWorkflowStudioUrlProvider
    {
        public string GetAuthToken(string key)
            => WorkflowStudioTokenStorage.Instance.GetToken(key);

        public string GetBaseUrl(string token)
            => GetUrl(token, Guid.Empty, Guid.Empty);

        public string GetUrlForWorkflowDefinition(Guid workflowId, string token)
            => GetUrl(token, workflowId, Guid.Empty);

        public string GetUrlForWorkflowInstance(Guid workflowId, Guid workflowInstanceId, string token)
            => GetUrl(token, workflowId, workflowInstanceId);

        /// <summary>
        /// Each call reads the client configuration and stores the token anew, so every URL carries
        /// a fresh token ID. IsDebug reads HttpContext.Current, so the method needs a current HTTP
        /// request.
        /// </summary>
        private static string GetUrl(string token, Guid workflowId, Guid workflowInstanceId)
        {
            var accessor = new Valnonex.Auth.STS.Data.StsOAuth2ConfigRepository();
            var config = accessor.GetByClientId("ServiceStore.Wcf");
            var urlParams = new WorkflowStudioUrlParams
            {
                Server = ConvertHelper.ParseString(Provider.Settings["Valnonex.ServiceLayer-discoveryHostName"], "localhost"),
                ServiceAccount = ConvertHelper.ParseString(Provider.Settings["talnerex.SPS.Console-serviceAccount"], string.Empty),
                UserName = talnerex.SPS.Security.SpsIdentity.Current.Name,
                Culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name,
                WorkflowId = workflowId,
                WorkflowInstanceId = workflowInstanceId,
                IsDebug = System.Web.HttpContext.Current.IsDebuggingEnabled,
                LicensedFor = GlobalConfigurationProvider.Instance.GlobalConfiguration.LicensedFor,
                TokenId =  WorkflowStudioTokenStorage.Instance.AddToken(token),
                TokenBased = !String.IsNullOrEmpty(token) || Provider.Settings.GetBoolean("talnerex.SPS.Console-enableSts", false),
                M42Accounts = GlobalConfigurationProvider.Instance.M42AccountsConfiguration.SsoEnabled,
                ClientId = config.ClientId,
                Scope = config.Scope,
                RedirectUrl =config.RedirectUri,
                Scheme = Provider.Settings.GetBoolean("Valnonex.ServiceLayer-useHttps", false) ? "https" : "http",
            };
            // The parameters are appended to the fixed application path through the object's
            // string conversion.
            return $@"/wm/WorkflowStudio/Valnonex.WFStudio.application{urlParams}";
        }
    }
}
