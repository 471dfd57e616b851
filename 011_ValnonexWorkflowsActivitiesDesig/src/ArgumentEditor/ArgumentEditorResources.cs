/*
 * Loads ArgumentEditorResources.xaml from the assembly that holds this class and keeps it in a
 * static field, so every caller shares one dictionary.
 */
using System;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    public class ArgumentEditorResources
    {
        private static ResourceDictionary _resources;

        internal static ResourceDictionary GetResources()
        {
            // The dictionary is loaded only on the first call, and later calls return the cached
            // instance.
            if (_resources == null)
            {
                Uri resourceLocator =
                    new Uri(
                        typeof(ArgumentEditorResources).Assembly.GetName().Name +
                        ";component/ArgumentEditor/ArgumentEditorResources.xaml", UriKind.RelativeOrAbsolute);
                _resources = (ResourceDictionary)Application.LoadComponent(resourceLocator);
            }

            return _resources;
        }
    }
}
