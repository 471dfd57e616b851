using System;
using System.Data;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class DataLayerUtils
    {
        /// <summary>
        /// The true flag makes any use of this type a compile error, not just a warning. It stays
        /// only so that existing references name the replacement. Every constructor passes its
        /// arguments through to the base type unchanged.
        /// </summary>
        [Obsolete("Please use Valnonex.CUSTUtility.Core.SqlResult instead.", true)]
        public class SqlResult : CUSTUtility.Core.SqlResult
        {
            #region Constructors

            /// <summary>
            /// Constructor for Exceptions
            /// </summary>
            /// <param name="x"></param>
            /// <param name="message"></param>
            public SqlResult(Exception x, string message = null) : base(x,message){}


            /// <summary>
            /// Constructor for Query as Success (implicit sets ok = true)
            /// </summary>
            /// <param name="data"></param>
            /// <param name="message"></param>
            public SqlResult(DataTable data, string message = null) : base(data,message) { }


            /// <summary>
            /// Constructor for NonQuery and manual set of Result
            /// </summary>
            /// <param name="ok"></param>
            /// <param name="data"></param>
            /// <param name="message"></param>
            public SqlResult(bool ok, DataTable data, string message = null) : base(ok,data,message){}

            #endregion
        }
    }
}
