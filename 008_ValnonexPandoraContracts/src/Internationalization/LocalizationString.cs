/*
 * Holds one localization string: its key, an optional owning object, its value and a frontend key.
 */
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationString
    {
        public Guid Key { get; set; }
        public Guid? ObjectId { get; set; }
        public string Value { get; set; }
        public string FrontendKey { get; set; }
    }
}
