/*
 * Picks every, odd or even occurrences; Every is zero, the default.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum FrequencyPattern
    {
        Every = 0,
        Odd = 1,
        Even = 2,
    }
}
