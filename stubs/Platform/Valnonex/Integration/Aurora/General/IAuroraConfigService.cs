// Stand-in for the application platform: the cloud configuration service (Aurora) the modules read app settings from.
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Valnonex.Integration.Aurora.General
{
    public interface IAuroraConfigService
    {
        /// <summary>The configuration stored under the key (null when there is none).</summary>
        JToken GetConfiguration(string key);

        /// <summary>A client for the service; throws when no service connection is configured.</summary>
        HttpClient GetAuroraHttpClient();

        bool IsFeatureEnabled(Guid featureId);

        /// <summary>Posts a SaaS change event; true when the service accepted it.</summary>
        bool SendSaaSEvent(SaaSChangeEvent saasEvent);
    }
}
