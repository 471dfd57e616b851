// Stand-in for the application platform: whether an attribute holds one value per language.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum LanguageDependent
    {
        NotLocalized = 0,
        Localized = 1,
        Unsupported = 2
    }
}
