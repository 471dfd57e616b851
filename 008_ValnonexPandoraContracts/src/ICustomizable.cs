/*
 * State shared by customizable items: who owns them, whether they are published, and their sort
 * order.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface ICustomizable
    {
        bool Published { get; set; }

        bool PartnerCustomization { get; set; }

        Guid Owner { get; set; }

        string DataModelExtentionDiff { get; set; }
        
        int Order { get; set; }

        bool Legacy { get; }
    }
}
