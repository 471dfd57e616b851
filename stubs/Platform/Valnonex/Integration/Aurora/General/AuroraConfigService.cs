// Stand-in for the application platform: the cloud configuration service read from settings
// (Aurora.<key> = JSON, AuroraFeatures = enabled feature ids, AuroraUrl = the service's address; none: not connected).
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs;

namespace Valnonex.Integration.Aurora.General
{
    public class AuroraConfigService : IAuroraConfigService
    {
        public JToken GetConfiguration(string key)
        {
            var json = StubSettings.Get("Aurora." + key);
            return string.IsNullOrEmpty(json) ? null : JToken.Parse(json);
        }

        public HttpClient GetAuroraHttpClient()
        {
            var url = StubSettings.Get("AuroraUrl");
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("The Aurora service connection is not configured.");
            return new HttpClient(new LocalAuroraHandler(new Uri(url))) { BaseAddress = new Uri(url), Timeout = TimeSpan.FromSeconds(30) };
        }

        public bool IsFeatureEnabled(Guid featureId) =>
            (StubSettings.Get("AuroraFeatures") ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(f => Guid.TryParse(f.Trim(), out var id) && id == featureId);

        public bool SendSaaSEvent(SaaSChangeEvent saasEvent)
        {
            using (var client = GetAuroraHttpClient())
            using (var content = new StringContent(JsonConvert.SerializeObject(saasEvent), Encoding.UTF8, "application/json"))
                return client.PostAsync("saas/events", content).Result.IsSuccessStatusCode;
        }
    }
}
