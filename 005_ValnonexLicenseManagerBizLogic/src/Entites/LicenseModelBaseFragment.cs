/*
 * Maps the LCMLicenseModelClassBase table; its one property, CountExpression, reads and writes the
 * column of that name as a string through Adapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Valnonex.Persistence.Contracts;

namespace Valnonex.LicenseManager.BizLogic.Entites
{
    /// <summary>
    /// Database fragment for the base data of a license model.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LicenseModelBaseFragment : DbFragment
    {
        public const string TableName = "LCMLicenseModelClassBase";

        public LicenseModelBaseFragment()
            : base(TableName)
        {
        }

        /// <summary>
        /// Stored as plain text; this class neither parses nor checks the expression.
        /// </summary>
        public string CountExpression
        {
            get { return Adapter.GetValue<string>("CountExpression"); }
            set { Adapter.SetValue<string>("CountExpression", value); }
        }
    }
}
