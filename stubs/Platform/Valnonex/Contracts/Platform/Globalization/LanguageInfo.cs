// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Platform.Globalization
{
    /// <summary>A language the system supports.</summary>
    public class LanguageInfo
    {
        public Guid ID { get; set; }
        public int LCID { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        public string FlagImagePath { get; set; }
        public string LanguageFlagImagePath => FlagImagePath;
        /// <summary>The language (its LCID is <see cref="LCID"/>).</summary>
        public System.Globalization.CultureInfo Language => System.Globalization.CultureInfo.GetCultureInfo(LCID);
        public System.Globalization.CultureInfo Culture => Language;
    }
}
