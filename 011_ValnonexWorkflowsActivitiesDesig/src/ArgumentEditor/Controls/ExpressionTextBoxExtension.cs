using System;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
	/// <summary>
	/// Class to provide extension for expression textbox
	/// </summary>
	public static class ExpressionTextBoxExtension
	{
		/// <summary>
		/// Gets or sets the changed action
		/// </summary>
		private static DependencyProperty ChangedActionProperty = DependencyProperty.Register("ChangedAction", typeof(Action<string>), typeof(ExpressionTextBox));

		/// <summary>
		/// Subscribes to text changed
		/// </summary>
		/// <param name="expressionTextBox"> The expression text box.</param>
		/// <param name="action">The action to register.</param>
		public static void SubscribeTextChanged(this ExpressionTextBox expressionTextBox, Action<string> action)
		{
			// Subscribing twice attaches the handler twice, so the callback runs twice per key
			// release.
			expressionTextBox.KeyUp += ExpressionTextBox_KeyUp;
			expressionTextBox.SetValue(ChangedActionProperty, action);
		}

		/// <summary>
		/// Event will be triggered if a key is released.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The key event arguments.</param>
		private static void ExpressionTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Boxes without a stored callback are ignored.
			var action = ((ExpressionTextBox)sender).GetValue(ChangedActionProperty) as Action<string>;
			if (action == null)
			{
				return;
			}

			// The text is read from whichever inner control raised the key event: a TextBox, a
			// SyntaxEditor view, or any source exposing a TextSnapshot with GetText.
			var textBox = e.OriginalSource as TextBox;
			if (textBox != null)
			{
				action(textBox.Text);
			}
			else
			{
				var editorView = e.OriginalSource as EditorView;
				if (editorView != null)
				{
					// No callback is made while the editor has no snapshot yet.
					if (editorView.CurrentSnapshot != null)
					{
						action(editorView.CurrentSnapshot.Text);
					}
				}
				else if (e.OriginalSource != null)
				{
					// Reflection fallback for other editor parts; any failure is swallowed so
					// typing is never interrupted.
					try
					{
						var textSnapshotPropertyInfo = e.OriginalSource.GetType().GetProperty("TextSnapshot");
						if (textSnapshotPropertyInfo != null)
						{
							var textSnapshot = textSnapshotPropertyInfo.GetValue(e.OriginalSource);
							if (textSnapshot != null)
							{
								var getTextMethodInfo = textSnapshot.GetType().GetMethod("GetText", System.Type.EmptyTypes);
								if (getTextMethodInfo != null)
								{
									var text = getTextMethodInfo.Invoke(textSnapshot, null) as string;
									action(text);
								}
							}
						}
					}
					catch
					{
						// ignore errors
					}
				}
			}
		}
	}
}
