/*
 * WPF helpers that show a modal dialog owned by a given window or, if none is given, by the
 * application's active window.
 */
using System;
using System.Linq;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.Utility
{
	internal static class Extensions
	{
		public static Window GetActiveWindow(this Application app)
		{
			// SingleOrDefault throws if more than one window reports IsActive.
			return app.Windows.Cast<Window>().SingleOrDefault(w => w.IsActive);
		}

		public static bool? ShowDialogTopmost(this Window window, Window owner = null)
		{
			if (window == null)
			{
				throw new ArgumentNullException(nameof(window));
			}

			Window ownerWindow = owner ?? Application.Current.GetActiveWindow();

			// Owner is set only when that window is loaded. Otherwise the dialog is shown without
			// an owner.
			if (ownerWindow?.IsLoaded == true)
			{
				window.Owner = ownerWindow;
			}

			return window.ShowDialog();
		}
	}
}
