/*
 * Plain settable record tying a name and value to an integer Lcid and two Guids, Id and RowId.
 */
using System;

namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationInfoItem
    {
        public Guid Id { get; set; }
        public Guid RowId { get; set; }
        public int Lcid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
