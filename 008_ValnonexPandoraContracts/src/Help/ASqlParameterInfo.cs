/*
 * Reports a validity flag, an error message and the list of parameters.
 */
namespace Valnonex.Pandora.Contracts.Help
{
    public class ASqlParameterInfo
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
        public ASqlParameter[] Parameters { get; set; }
    }
}
