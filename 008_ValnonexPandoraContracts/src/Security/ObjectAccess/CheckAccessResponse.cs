/*
 * Returns the check results as an array of CheckAccessResult.
 */
namespace Valnonex.Pandora.Contracts.Security.ObjectAccess
{
    public class CheckAccessResponse
    {
        public CheckAccessResult[] AccessibleObjects { get; set; }
    }
}
