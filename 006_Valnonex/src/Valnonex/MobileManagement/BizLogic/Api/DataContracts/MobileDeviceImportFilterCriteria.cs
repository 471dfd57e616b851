/*
 * Holds two filter arrays: user names and location group ids.
 */
namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    public class MobileDeviceImportFilterCriteria
    {
        public string[] Usernames { get; set; }
        public int[] LocationGroupsIds { get; set; }
    }
}
