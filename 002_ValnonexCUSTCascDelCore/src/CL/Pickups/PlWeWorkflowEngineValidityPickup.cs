/*
 * Two validity values, valid and invalid, stored as the integers 1 and 2.
 */
namespace Valnonex.CUSTCascDel.Core.CL.Pickups
{
  public enum PlWeWorkflowEngineValidityPickup
  {
    /// <summary>
    /// No member is 0, so a default-initialized value matches neither name.
    /// </summary>
    Valid_1 = 1,
    Invalid_2 = 2
  }
}
