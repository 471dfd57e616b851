/*
 * Reports separately whether the user import and the group import passed validation.
 */
namespace Valnonex.Pandora.Contracts.Directory
{
    public class ValidateDirectoryImportResponse
    {
        public bool ImportUsersValid { get; set; }
        public bool ImportGroupsValid { get; set; }
    }
}
