/*
 * Maps schema attribute types to relative image paths for display. Text and Memo share the static
 * icon, the three numeric types share one image, and Bool and Choice share another. Every value
 * not listed falls back to the default icon. ConfigurationItemIcon and RelationIcon return the
 * same path.
 */
using System;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
    static class ImageSelector
    {
        public static string DefaultIcon { get { return @"Images\barcode.png"; } }
        public static string ConfigurationItemIcon { get { return @"Images\link.png"; } }
        public static string DataDefinitionIcon { get { return @"Images\table2_selection_row.png"; } }
        public static string RelationIcon { get { return @"Images\link.png"; } }
        public static string StaticIcon { get { return @"Images\note.png"; } }

        /// <summary>
        /// Icon definiton für den WF 
        /// </summary>
        public static string GetIcon(AttributeType attributeType)
        {
            // Any AttributeType not matched below, including members added to the enum later,
            // reaches the default case.
            switch (attributeType)
            {
                case AttributeType.Text:
                case AttributeType.Memo:
                    return StaticIcon;

                case AttributeType.Int:
                case AttributeType.Amount:
                case AttributeType.Double:
                    return @"Images\calc.png";

                case AttributeType.DateTime:
                    return @"Images\datetime.png";

                case AttributeType.Bool:
                case AttributeType.Choice:
                    return @"Images\checked.png";

                default:
                    return DefaultIcon;
            }
        }
    }
}
