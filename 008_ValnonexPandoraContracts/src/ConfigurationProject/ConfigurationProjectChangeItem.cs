/*
 * Describes one change line: its data string, operation code, artifact type, display name,
 * optional id and details, and related data item ids.
 */
using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ConfigurationProjectChangeItem
    {
        public string Data { get; set; }
        public byte Operation { get; set; }
        public int Type { get; set; }
        public string DisplayName { get; set; }
        public Guid? Id { get; set; }
        public int? Details { get; set; }
        public Guid[] DataItems { get; set; }
    }
}
