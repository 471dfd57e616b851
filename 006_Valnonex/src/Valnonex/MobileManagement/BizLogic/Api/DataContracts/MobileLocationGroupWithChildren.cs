using System;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    /// <summary>
    /// This class is for serialization via wcf service contract.
    /// </summary>
    [Serializable]
    public class MobileLocationGroupWithChildren : MobileLocationGroupBase
    {
        #region Properties

        /// <summary>
        /// Self-referencing array. It forms a tree whose depth the type does not limit, and the
        /// array may be null.
        /// </summary>
        public MobileLocationGroupWithChildren[] ChildLocationGroups { get; set; }

        #endregion
    }
}
