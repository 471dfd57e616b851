/*
 * Describes a paged fragment list query whose filter, columns and sort are given as strings. The
 * schema variant adds a flag for including localizations.
 */
namespace Valnonex.Pandora.Contracts.Generic
{
    public class FragmentListRequest
    {
        public string Where { get; set; }
        public string Columns { get; set; }

        public int PageSize { get; set; }
        public int PageNumber { get; set; }
        public string Sort { get; set; }
    }

    public class FragmentListRequestSchema : FragmentListRequest
    {
        public bool IncludeLocalizations { get; set; }
    }
}
