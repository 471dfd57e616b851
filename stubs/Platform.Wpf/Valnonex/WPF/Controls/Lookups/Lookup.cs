// Stand-in for the platform's WPF controls (Valnonex.WPF.Controls).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
namespace Valnonex.WPF.Controls.Lookups
{
    public class Lookup : Control
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(nameof(SelectedValue), typeof(object), typeof(Lookup),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(Lookup),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SearchModeProperty = DependencyProperty.Register(nameof(SearchMode), typeof(ItemSearchMode), typeof(Lookup));
        public static readonly DependencyProperty SearchPatternProperty = DependencyProperty.Register(nameof(SearchPattern), typeof(ItemSearchPattern), typeof(Lookup));
        public static readonly DependencyProperty ItemsProviderProperty = DependencyProperty.Register(nameof(ItemsProvider), typeof(IItemsProvider), typeof(Lookup));
        public static readonly DependencyProperty DisplayMemberProperty = DependencyProperty.Register(nameof(DisplayMember), typeof(string), typeof(Lookup));
        public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register(nameof(ValuePath), typeof(string), typeof(Lookup));
        public static readonly DependencyProperty ElementTitleProperty = DependencyProperty.Register(nameof(ElementTitle), typeof(string), typeof(Lookup));
        public static readonly DependencyProperty IsMandatoryProperty = DependencyProperty.Register(nameof(IsMandatory), typeof(bool), typeof(Lookup));

        public object SelectedValue { get => GetValue(SelectedValueProperty); set => SetValue(SelectedValueProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public ItemSearchMode SearchMode { get => (ItemSearchMode)GetValue(SearchModeProperty); set => SetValue(SearchModeProperty, value); }
        public ItemSearchPattern SearchPattern { get => (ItemSearchPattern)GetValue(SearchPatternProperty); set => SetValue(SearchPatternProperty, value); }
        public IItemsProvider ItemsProvider { get => (IItemsProvider)GetValue(ItemsProviderProperty); set => SetValue(ItemsProviderProperty, value); }
        public string DisplayMember { get => (string)GetValue(DisplayMemberProperty); set => SetValue(DisplayMemberProperty, value); }
        public string ValuePath { get => (string)GetValue(ValuePathProperty); set => SetValue(ValuePathProperty, value); }
        public string ElementTitle { get => (string)GetValue(ElementTitleProperty); set => SetValue(ElementTitleProperty, value); }
        public bool IsMandatory { get => (bool)GetValue(IsMandatoryProperty); set => SetValue(IsMandatoryProperty, value); }

        public Action<Window> SetOwnerAction { get; set; }
        public ViewBase CustomSearchViewBase { get; set; }

        public event EventHandler<SelectedItemChangingEventArgs> SelectionChanging;
        public event EventHandler<SelectedValueChangingEventArgs> SelectedValueChanging;
        public event EventHandler<SelectedValueChangedEventArgs> SelectedValueChanged;

        public class SelectedItemChangingEventArgs : CancelEventArgs
        {
            public object OldItem { get; set; }
            public object NewItem { get; set; }
        }

        public class SelectedValueChangingEventArgs : CancelEventArgs
        {
            public object OldValue { get; set; }
            public object NewValue { get; set; }
        }

        public class SelectedValueChangedEventArgs : EventArgs
        {
            public object OldValue { get; set; }
            public object NewValue { get; set; }
        }
    }
}
