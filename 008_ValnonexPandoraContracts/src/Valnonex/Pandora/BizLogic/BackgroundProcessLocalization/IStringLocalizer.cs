namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Turns a stored, possibly resource-keyed text of a background process into display text.
    /// </summary>
    public interface IStringLocalizer
    {
        string LocalizeString(string valueToLocalize);
    }
}
