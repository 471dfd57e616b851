/*
 * Finds the print layout for an application and falls back to the layout flagged IsDefault. Both
 * lookups go through one read of PDRPrintLayoutClassBase that keeps the first matching row.
 */
using System;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Print layouts from class PDRPrintLayoutClassBase (Application names the application; IsDefault marks the default).</summary>
    public class PrintLayoutRepository : IPrintLayoutRepository
    {
        private readonly IDbProvider _dbProvider;

        public PrintLayoutRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        /// <summary>
        /// A null application ID, or an application with no layout, yields the default layout, and
        /// null when no default exists either. Get(null) reads only "IsDefault = 1".
        /// </summary>
        public PrintLayoutInfo Get(Guid? applicationId) =>
            (applicationId.HasValue ? Read($"Application = '{applicationId.Value:D}'") : null) ?? Read("IsDefault = 1");

        /// <summary>
        /// When several rows match, the first one returned wins. Null ApplyTemplate or IsDefault
        /// read as false.
        /// </summary>
        private PrintLayoutInfo Read(string where) =>
            _dbProvider.GetUnsecureData("PDRPrintLayoutClassBase", "Name, Header, Footer, Template, ApplyTemplate, IsDefault", where,
                r => new PrintLayoutInfo
                {
                    Name = r.Field<string>("Name"),
                    Header = r.Field<string>("Header"),
                    Footer = r.Field<string>("Footer"),
                    Template = r.Field<string>("Template"),
                    ApplyTemplate = !r.IsNull("ApplyTemplate") && Convert.ToBoolean(r["ApplyTemplate"]),
                    IsDefault = !r.IsNull("IsDefault") && Convert.ToBoolean(r["IsDefault"]),
                }).FirstOrDefault();
    }
}
