/*
 * Wraps an integer's string form in delimiter characters through StringExtensions.Wrap; for
 * example, 5.WrapWithBraces() gives "{5}".
 */
namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class IntExtensions
    {
        public static string Wrap(this int input, char start, char end)
        {
            return input.ToString().Wrap(start, end);
        }

        public static string WrapWithBraces(this int input)
        {
            return input.Wrap('{', '}');
        }
    }
}
