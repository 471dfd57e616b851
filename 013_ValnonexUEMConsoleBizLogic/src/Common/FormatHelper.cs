namespace Valnonex.UEMConsole.Common
{
    public static class FormatHelper
    {
        /// <summary>
        /// "true"/"1"/"yes" (case ignored) give true; anything else false.
        /// </summary>
        public static bool StringToBoolean(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            var text = value.Trim().ToLowerInvariant();
            return text == "true" || text == "1" || text == "yes";
        }
    }
}
