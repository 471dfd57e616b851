using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Cardinality
    /// </summary>
    [Flags]
    public enum CardinalitySelection
    {
        /// <summary>
        /// None
        /// </summary>
        None=0,
        /// <summary>
        /// Exactly 1
        /// </summary>
        One = 1,
        /// <summary>
        /// Unlimited
        /// </summary>
        OneOrMany = 2,
        /// <summary>
        /// Optionally 1
        /// </summary>
        ZeroOrOne = 4,
        /// <summary>
        /// Unlimited or nothing
        /// </summary>
        ZeroOrMany = 8,
        /// <summary>
        /// Mandatory
        /// </summary>
        Mandatory = One | OneOrMany,
        /// <summary>
        /// Optional
        /// </summary>
        Optional = ZeroOrMany | ZeroOrOne,
        /// <summary>
        /// 1 or nothing
        /// </summary>
        Single = One | ZeroOrOne, 
        /// <summary>
        /// 1 or more
        /// </summary>
        Multi = OneOrMany | ZeroOrMany, 
        /// <summary>
        /// All
        /// </summary>
        All = One | OneOrMany | ZeroOrOne | ZeroOrMany

    }
}
