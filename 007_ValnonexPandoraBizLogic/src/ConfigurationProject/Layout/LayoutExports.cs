using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    /// <summary>
    /// Object id plus customizations, each stored as id, user-defined (published) flag and system (partner) flag.
    /// </summary>
    public class TemplateExportInfo
    {
        public Guid? ObjectId { get; set; }
        public List<(Guid id, bool userDefined, bool system)> Customization { get; } = new List<(Guid id, bool userDefined, bool system)>();
    }

    /// <summary>
    /// One view to export with its own flags and key, plus its customizations.
    /// </summary>
    public class TemplateViewExportInfo
    {
        public Guid Id{ get; set; }
        public bool System { get; set; }
        public bool Published { get; set; }
        public string Key { get; set; }
        public List<(Guid id, bool userDefined, bool system)> Customization { get; } = new List<(Guid id, bool userDefined, bool system)>();
    }
}
