/*
 * Abstract base giving Id and Name to the location group types that derive from it.
 */
using System;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    [Serializable]
    public abstract class MobileLocationGroupBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
