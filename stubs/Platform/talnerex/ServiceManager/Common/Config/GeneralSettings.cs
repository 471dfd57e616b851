// Stand-in for the application platform: general service manager settings (default responsible role per activity type from the setting DefaultRole.<type ID>).
using System;
using Stubs;

namespace talnerex.ServiceManager.Common.Config
{
    public static class GeneralSettings
    {
        public static Guid GetDefaultRoleForType(Guid typeId) =>
            Guid.TryParse(StubSettings.Get("DefaultRole." + typeId), out Guid role) ? role : Guid.Empty;

        /// <summary>Saving a knowledge base article keeps its former state as a version (setting EnableKbArticleVersion).</summary>
        public static bool EnableKbArticleVersion => bool.TryParse(StubSettings.Get("EnableKbArticleVersion"), out bool on) && on;
    }
}
