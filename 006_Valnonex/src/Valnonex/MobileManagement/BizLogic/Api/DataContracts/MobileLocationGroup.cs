using System;

namespace Valnonex.MobileManagement.BizLogic.Api.DataContracts
{
    /// <summary>
    /// Represents a location group.
    /// This class is for serialization via wcf service contract.
    /// </summary>
    [Serializable]
    public class MobileLocationGroup : MobileLocationGroupBase
    {
        #region Properties

        public string ActivationCode { get; set; }
        public string Authentication { get; set; }
        /// <summary>
        /// An int rather than a nullable int, so a missing parent reads as 0.
        /// </summary>
        public int ParentId { get; set; }
        public int CountryCode { get; set; }
        public string CountryName { get; set; }
        public bool TokenRequired { get; set; }

        #endregion
    }
}
