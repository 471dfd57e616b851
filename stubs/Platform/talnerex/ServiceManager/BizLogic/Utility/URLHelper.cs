// Stand-in for the application platform: addresses of the web client pages (base from the setting UuxUrl).
using System;
using Stubs;

namespace talnerex.ServiceManager.BizLogic.Utility
{
    public static class URLHelper
    {
        /// <summary>The web client's base address, ending in a slash.</summary>
        public static string GetUuxUrl() => StubSettings.Get("UuxUrl", "http://127.0.0.1/wm/app-ServiceDesk/").TrimEnd('/') + "/";

        /// <summary>The preview page of a knowledge base article.</summary>
        public static string GetKbaPreviewUrl(Guid objectId) => GetUuxUrl() + "preview-object/SVMKBArticleType/" + objectId;
    }
}
