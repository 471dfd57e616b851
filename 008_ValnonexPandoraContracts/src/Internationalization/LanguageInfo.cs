/*
 * Carries one language's identity and display facts: codes, title, LCID and ParentLCID, parent
 * title, flag image path, right-to-left flag, and base-language and default UI markers.
 */
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LanguageInfo
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string TwoLetterCode { get; set; }
        public int LCID { get; set; }
        public int ParentLCID { get; set; }
        public string ParentTitle{ get; set; }
        public string FlagImagePath { get; set; }
        public bool IsRightToLeft { get; set; }
        public bool IsBaseLanguageInGroup { get; set; }
        public bool IsDefaultUiLanguage { get; set; }

    }
}
