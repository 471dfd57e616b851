/*
 * Message keys of the module. TranslationManager passes each member's ToString() name to the
 * resource lookup, so renaming or recasing a member changes the key it reads.
 */
namespace Valnonex.UEMConsole.Common.Models.Enums
{
    /// <summary>
    /// Keys of the module's translated messages (see TranslationManager).
    /// </summary>
    public enum TranslationKey
    {
        AssignmentGroupWrongRolloutStartDate,
        AssignmentGroupWrongRolloutEndDate,
        AssignmentGroup_RolloutStartEnd,
        AssignmentGroup_UserCanPostpone_RevokeCount,
        AssignmentGroupValidationNameExistMessage,
        E_EMPIRUMDOMAIN_CANNOT_CONNECT,
        GroupWithThisName,
        CannotActivateAssignmentGroup,
        editing_relation_error,
        editing_relation_warning,
        MessageErrorRelationInsert,
        NothingEntityWasChanged
    }
}
