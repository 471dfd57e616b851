using System;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>A widget placed on a dashboard (its row of class PDRWidgetInstanceClass).</summary>
    public class WidgetInstanceRecord
    {
        public Guid Id { get; set; }

        public WidgetInstanceFragment WidgetInstance { get; set; }
    }

    /// <summary>Columns of class PDRWidgetInstanceClass.</summary>
    public class WidgetInstanceFragment
    {
        public Guid Id { get; set; }
        public Guid? Owner { get; set; }
        public Guid NavigationItem { get; set; }
        public Guid Widget { get; set; }
    }

    /// <summary>The result of copying a widget instance: the copy and its localization strings.</summary>
    public class WidgetInstanceCopyResult
    {
        public Guid Id { get; set; }

        public LocalizationStringRow[] Localizations { get; set; }
    }

    /// <summary>A stored localization string (row of PDRLocalizationStringClass).</summary>
    public class LocalizationStringRow
    {
        public Guid Id { get; set; }
        public string Value { get; set; }
    }
}
