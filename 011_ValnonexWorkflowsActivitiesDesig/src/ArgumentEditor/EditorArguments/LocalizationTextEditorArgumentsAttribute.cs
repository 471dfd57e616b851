/*
 * Holds editor settings for text values: a length limit, flags for localizable, multiline, HTML
 * and formatting input, an attribute name and a prefix, plus the inherited mandatory and inactive
 * settings.
 */
using System;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments
{
    using System.Windows;
    

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class LocalizationTextEditorArgumentsAttribute : EditorRequiredArgumentsAttribute
    {
        public int MaxLength { get; set; }

        public bool IsLocalizable { get; set; }

        public bool IsMultiline { get; set; }

        public bool IsHtml { get; set; }

        /// <summary>
        /// Object and Attribute Name of the value
        /// defined as "Bases.TableName/Attribute"
        /// </summary>
        public string AttributeName { get; set; }

        public bool AllowFormatting { get; set; }

        public string Prefix { get; set; }
    }
}
