/*
 * Edits rich text that mixes ordinary formatting with placeholder chips and "dynamic tables",
 * keeping a two-way bound Html string and a Telerik RadDocument in step. An Html change is
 * translated into a new document, and a document change is translated back into Html; the
 * _textUpdating flag stops each direction from triggering the other. Editor commands are
 * intercepted. Read-only mode cancels them, formatting toggles also restyle the selected
 * placeholder chips, and cut or delete drops the table at the caret from the bookkeeping. Dynamic
 * tables are tracked by Guid in _dicTables and in the view model's per-locale dictionary. Each
 * table's id is kept in Table.Tag and, as a fallback, in the Tag of the TextBlock inside a data
 * cell. When the data context is set, the view model receives callbacks that copy row heights out
 * of the tables or push them back in.
 */
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Valnonex.Workflows.Activities.Common.Data.PlaceHolder;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.View;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI.ColorPickers;
using Telerik.Windows.Documents.Base;
using Telerik.Windows.Documents.FormatProviders.Xaml;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.Extensibility;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using talnerex.SPS.Instrumentation;
using Border = System.Windows.Controls.Border;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
	public partial class PlaceHolderRichEditor : UserControl
	{
		/// <summary>
		/// Written to only by the catch in OnCommandExecuting, where it logs the exception instead
		/// of letting it escape the command pipeline.
		/// </summary>
		private static ILogger _log = LoggerManager.GetLog();

		#region Properties

		/// <summary>
		/// Owner type shared by every dependency property registration below.
		/// </summary>
		private static readonly Type _thisType = typeof(PlaceHolderRichEditor);

		/// <summary>
		/// Defaults to an empty string and binds two-way unless a binding says otherwise.
		/// OnHtmlPropertyChanged rebuilds the whole document from each new value, except while the
		/// control is writing the value itself.
		/// </summary>
		public static readonly DependencyProperty HtmlProperty =
			DependencyProperty.Register(nameof(Html),
										typeof(String),
										_thisType,
										new FrameworkPropertyMetadata(String.Empty,
																	  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
																	  OnHtmlPropertyChanged));

		/// <summary>
		/// Defaults to null, and a null value applies nothing. Its fields are copied into the span
		/// style of the document that is current at the time of the change.
		/// </summary>
		public static readonly DependencyProperty DefaultStyleProperty =
			DependencyProperty.Register(nameof(DefaultStyle),
										typeof(FormatSettings),
										_thisType,
										new FrameworkPropertyMetadata(null,
																	  OnDefaultStyleChanged));

		/// <summary>
		/// Has no change callback, so a new brush only affects placeholders inserted afterwards
		/// through OnPlaceholderAdd.
		/// </summary>
		public static readonly DependencyProperty PlaceholderBorderBrushProperty =
			DependencyProperty.Register(nameof(PlaceholderBorderBrush),
										typeof(Brush),
										_thisType);

		/// <summary>
		/// Fallback size for a new or restyled placeholder when the font size list has no
		/// selection. It is registered without metadata, so this value type defaults to 0.0 until
		/// set.
		/// </summary>
		public static readonly DependencyProperty DefaultPlaceholderFontSizeProperty =
			DependencyProperty.Register(nameof(DefaultPlaceholderFontSize),
										typeof(Double),
										_thisType);

		/// <summary>
		/// Fallback family for a placeholder when the font family list has no selection. It is null
		/// unless set.
		/// </summary>
		public static readonly DependencyProperty DefaultPlaceholderFontFamilyProperty =
			DependencyProperty.Register(nameof(DefaultPlaceholderFontFamily),
										typeof(FontFamily),
										_thisType);
		#endregion

		#region Constants

		private const String PlaceholderTextBlockStyleKey = "placeholderTextBlock";

		#endregion

		/// <summary>
		/// Re-entrancy guard shared by OnDocumentChanged and OnHtmlPropertyChanged. Writing Html
		/// from the document raises the Html change callback, and without the guard that callback
		/// would replace the very document being edited.
		/// </summary>
		private Boolean _textUpdating;
		/// <summary>
		/// Maps each dynamic table id to the Table element in the current document. It is rebuilt
		/// when a document opens, extended on insert and paste, and pruned on cut and delete.
		/// </summary>
		private Dictionary<Guid, Telerik.Windows.Documents.Model.Table> _dicTables;

		public PlaceHolderRichEditor()
		{
			// Both assignments are static and process-wide, so they also affect other Telerik
			// controls. The catalog registers the XAML, HTML and text format providers and two
			// dialogs, and it is set before InitializeComponent creates the editor from the
			// markup.
			StyleManager.ApplicationTheme = new Windows7Theme();
			RadCompositionInitializer.Catalog = new TypeCatalog(typeof(XamlFormatProvider),
																typeof(Telerik.Windows.Documents.FormatProviders.Html.HtmlFormatProvider),
																typeof(Telerik.Windows.Documents.FormatProviders.Txt.TxtFormatProvider),
																typeof(Telerik.Windows.Controls.RichTextBoxUI.Dialogs.ImageEditorDialog),
																typeof(Telerik.Windows.Controls.RichTextBoxUI.Dialogs.RadInsertHyperlinkDialog));
			InitializeComponent();
			// Created here, although several methods below still recreate it if it is ever null.
			_dicTables = new Dictionary<Guid, Table>();
			this.DataContextChanged += this.PlaceHolderRichEditor_DataContextChanged;
			this.richEditor.MouseDoubleClick += richEditor_MouseDoubleClick;
			this.richEditor.MouseMove += this.richEditor_MouseMove;
			this.richEditor.Drop += richEditor_Drop;
			this.richEditor.DragEnter += richEditor_DragEnter;
			this.richEditor.DragOver += richEditor_DragOver;
		}

		/// <summary>
		/// DragOver, DragEnter and Drop share one rule: while the view model is read-only, the
		/// event is marked handled, so handlers that honour Handled skip the drag.
		/// </summary>
		private void richEditor_DragOver(Object sender,
										 DragEventArgs e)
		{
			if (this.ViewModel != null && this.ViewModel.IsReadOnly)
			{
				e.Handled = true;
			}
		}

		private void richEditor_DragEnter(Object sender,
										  DragEventArgs e)
		{
			if (this.ViewModel != null && this.ViewModel.IsReadOnly)
			{
				e.Handled = true;
			}
		}

		private void richEditor_Drop(Object sender,
									 DragEventArgs e)
		{
			if (this.ViewModel != null && this.ViewModel.IsReadOnly)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Runs on every data context change. When the new context is not the expected view model,
		/// ViewModel is null and nothing is wired. Otherwise the row-height callbacks are handed to
		/// the view model, the table button follows IsRichEditor, and the HTML source editor
		/// follows the read-only state.
		/// </summary>
		private void PlaceHolderRichEditor_DataContextChanged(Object sender,
															  DependencyPropertyChangedEventArgs e)
		{
			if (this.ViewModel != null)
			{
				this.ViewModel.UpdateRowHeightsBeforeSave = new System.Action(UpdateViewModelRowHeightsBeforeSave);
				this.ViewModel.UpdateRowHeightsAfterLoad = new System.Action(UpdateViewModelRowHeightsOnOpen);
				this.btnAddDynamicTable.IsEnabled = ViewModel.IsRichEditor;
				htmlSyntaxEditor.IsReadOnly = ViewModel.IsReadOnly;
			}
		}

		/// <summary>
		/// Null whenever DataContext is not a PlaceHolderRichEditorViewModel. The drag,
		/// document-change and data context handlers check for that case.
		/// </summary>
		public PlaceHolderRichEditorViewModel ViewModel => this.DataContext as PlaceHolderRichEditorViewModel;

		public String Html
		{
			get => this.GetValue(HtmlProperty) as String;
			set => this.SetValue(HtmlProperty, value);
		}

		public FormatSettings DefaultStyle
		{
			get => this.GetValue(DefaultStyleProperty) as FormatSettings;
			set => this.SetValue(DefaultStyleProperty, value);
		}

		public Brush PlaceholderBorderBrush
		{
			get => this.GetValue(PlaceholderBorderBrushProperty) as Brush;
			set => this.SetValue(PlaceholderBorderBrushProperty, value);
		}

		public Double DefaultPlaceholderFontSize
		{
			get => (Double)this.GetValue(DefaultPlaceholderFontSizeProperty);
			set => this.SetValue(DefaultPlaceholderFontSizeProperty, value);
		}

		public FontFamily DefaultPlaceholderFontFamily
		{
			get => this.GetValue(DefaultPlaceholderFontFamilyProperty) as FontFamily;
			set => this.SetValue(DefaultPlaceholderFontFamilyProperty, value);
		}

		#region Event handlers

		/// <summary>
		/// Asks the view model for a variable, and a null result means the user chose nothing, so
		/// nothing happens. Otherwise the placeholder style is built from the current toolbar
		/// state, and a null IsChecked counts as off. The internal text is "Prefix;Name", so prefix
		/// P and variable Total give "P;Total", shown as "Variable: Total".
		/// </summary>
		private void OnPlaceholderAdd(Object sender,
									  RoutedEventArgs e)
		{
			VariableItem parameter = ViewModel.ShowVariablesList();

			if (parameter != null)
			{
				Boolean isItalic = this.btnItalic.IsChecked != null && (Boolean)this.btnItalic.IsChecked;
				Boolean isBold = this.btnBold.IsChecked != null && (Boolean)this.btnBold.IsChecked;
				Boolean isUnderline = this.btnUnderline.IsChecked != null && (Boolean)this.btnUnderline.IsChecked;
				Object selectedFontSizeValue = this.lstFontSize.SelectedValue;
				// The size comes from the Tag of the selected ribbon item, parsed with the
				// invariant culture; a Tag of "12" gives 12.0. With no selection (index -1),
				// DefaultPlaceholderFontSize is used instead.
				Double fontSize = this.lstFontSize.SelectedIndex > -1
					? Convert.ToDouble(((RadRibbonComboBoxItem)this.lstFontSize.SelectedValue).Tag,
									   System.Globalization.CultureInfo.InvariantCulture)
					: this.DefaultPlaceholderFontSize;
				Object selectedFontFamilyValue = this.lstFontFamily.SelectedValue;
				FontFamily fontFamily = this.lstFontFamily.SelectedIndex > -1
					? new FontFamily(selectedFontFamilyValue.ToString())
					: this.DefaultPlaceholderFontFamily;
				SolidColorBrush fontBackground = new SolidColorBrush(this.colorPickerBackground.SelectedColor);
				SolidColorBrush fontForecolor = new SolidColorBrush(this.colorPickerForeground.SelectedColor);
				String internalPlaceholder = String.Format("{0};{1}",
														   ViewModel.Prefix,
														   parameter.Name);
				String displayName = $"Variable: {parameter.Name}";

				PlaceholderStyle style = new PlaceholderStyle(displayName,
															  internalPlaceholder,
															  isItalic,
															  isBold,
															  isUnderline,
															  fontSize,
															  fontFamily,
															  fontBackground,
															  fontForecolor,
															  this.PlaceholderBorderBrush);
				PlaceholderHelper.InsertPlaceholder(this, style);

				// After the insert, the formatting captured beforehand is pushed back into both
				// the toolbar controls and the editor commands.
				this.RestorePreviousRadDocumentStyles(selectedFontFamilyValue,
													  selectedFontSizeValue,
													  isItalic,
													  isBold,
													  isUnderline,
													  this.colorPickerBackground.SelectedColor,
													  this.colorPickerForeground.SelectedColor);
			}
		}

		/// <summary>
		/// Only flags that were on are re-applied, by setting the button and then running the
		/// matching toggle command. Because the commands toggle, the final editor state depends on
		/// its state at the time of the call. The family and colours are passed explicitly, while
		/// the size command runs with no argument.
		/// </summary>
		private void RestorePreviousRadDocumentStyles(Object fontFamilySelectedValue,
													  Object fontSizeSelectedValue,
													  Boolean isItalic,
													  Boolean isBold,
													  Boolean isUnderline,
													  Color fontBackground,
													  Color fontForecolor)
		{
			//recover the rad document styles
			if (isItalic)
			{
				this.btnItalic.IsChecked = isItalic;
				this.richEditor.Commands.ToggleItalicCommand.Execute();
			}

			if (isBold)
			{
				this.btnBold.IsChecked = isBold;
				this.richEditor.Commands.ToggleBoldCommand.Execute();
			}

			if (isUnderline)
			{
				this.btnUnderline.IsChecked = isUnderline;
				this.richEditor.Commands.ToggleUnderlineCommand.Execute();
			}

			this.lstFontFamily.SelectedValue = fontFamilySelectedValue;
			this.lstFontSize.SelectedValue = fontSizeSelectedValue;
			this.colorPickerBackground.SelectedColor = fontBackground;
			this.colorPickerForeground.SelectedColor = fontForecolor;

			this.richEditor.Commands.ChangeFontFamilyCommand.Execute(fontFamilySelectedValue);
			this.richEditor.Commands.ChangeFontSizeCommand.Execute();
			this.richEditor.Commands.ChangeFontHighlightColorCommand.Execute(fontBackground);
			this.richEditor.Commands.ChangeFontForeColorCommand.Execute(fontForecolor);
		}

		/// <summary>
		/// Serializes the document into Html, but only when a view model exists and is editable,
		/// and only when Html is not already driving the document. If a paste containing tables was
		/// flagged, the table structure is reloaded first so that the pasted tables get their own
		/// ids before the Html is produced.
		/// </summary>
		private void OnDocumentChanged(Object sender,
									   EventArgs e)
		{
			if (this.ViewModel != null && !this.ViewModel.IsReadOnly)
			{
				try
				{
					if (!_textUpdating)
					{
						_textUpdating = true;
						if (ViewModel.IsDynamicTableCopyBegin)
						{
							ReloadDynamicTablesStructure();
						}
						// Assigning Html re-enters OnHtmlPropertyChanged, which returns early
						// because _textUpdating is still true, so the document is not rebuilt from
						// its own output.
						this.Html = RichEditorTranslator.TranslateRadDocumentToRadHtml(this.richEditor.Document);
						_textUpdating = false;
					}
				}
				finally
				{
					// The paste flag is cleared in finally, so it applies to exactly one document
					// change even when the reload or the translation throws.
					ViewModel.IsDynamicTableCopyBegin = false;
				}
			}
		}

		/// <summary>
		/// Runs before every editor command. Read-only mode cancels all of them, and the hyperlink
		/// dialog is refused when a placeholder chip is selected. A paste containing tables is
		/// flagged for OnDocumentChanged, while cut and delete remove the table at the caret from
		/// both dictionaries before the command runs. Formatting commands restyle the selected
		/// chips from the current toolbar state. Any exception is logged and swallowed.
		/// </summary>
		private void OnCommandExecuting(Object sender,
										Telerik.Windows.Documents.RichTextBoxCommands.CommandExecutingEventArgs e)
		{
			try
			{
				if (this.ViewModel.IsReadOnly)
				{
					e.Cancel = true;
					return;
				}
				else
				{
					if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ShowInsertHyperlinkDialogCommand)
					{
						// A selected layout box whose inline is a CopyableInlineUIContainer is a
						// placeholder chip. One such box is enough to refuse the dialog.
						Boolean inLinkControl = this.richEditor.Document.Selection.GetSelectedBoxes()
							.Any(b => b != null && (b != null && b.AssociatedInline is CopyableInlineUIContainer));

						if (inLinkControl)
						{
							MessageBox.Show("Due to technical limitations the placeholder inside the Hyperlink control is not supported",
											null,
											MessageBoxButton.OK,
											MessageBoxImage.Warning);
							e.Cancel = true;
							return;
						}
					}

					if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.PasteCommand)
					{
						// The clipboard may hold no document, and the null-conditional then leaves
						// the list null, so the flag is not set.
						DocumentFragment doc = ClipboardEx.GetDocument();
						List<Table> dynamicTables = doc?.EnumerateChildrenOfType<Table>().ToList();
						// Any table at all in the fragment sets the flag, whether or not it is a
						// dynamic table; ReloadDynamicTablesStructure later ignores tables without
						// an id.
						if (dynamicTables != null && dynamicTables.Count > 0)
						{
							ViewModel.IsDynamicTableCopyBegin = true;
						}
					}

					// delete tables from dictionary if delete is executing
					if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.CutCommand)
					{
						// GetSelectedTables looks only at the caret, so at most the one table
						// around the caret is removed from the bookkeeping.
						List<Table> selectedTables = GetSelectedTables();
						DeleteTables(selectedTables);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ToggleBoldCommand)
					{
						// Bold is the only case that forces the editor and WPF layout to update
						// immediately; every case still gets the editor layout update after the
						// chain.
						ChangeExistPlaceholderStyles(ChangeFontWeight);
						this.richEditor.UpdateEditorLayout();
						this.richEditor.UpdateLayout();
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.DeleteCommand)
					{
						List<Table> selectedTables = GetSelectedTables();
						DeleteTables(selectedTables);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ToggleUnderlineCommand)
					{
						ChangeExistPlaceholderStyles(this.ChangeTextDecoration);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ToggleItalicCommand)
					{
						ChangeExistPlaceholderStyles(this.ChangeFontStyle);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ChangeFontFamilyCommand)
					{
						ChangeExistPlaceholderStyles(this.ChangeFontFamily);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ChangeFontSizeCommand)
					{
						ChangeExistPlaceholderStyles(this.ChangeFontSize);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ChangeFontForeColorCommand)
					{
						ChangeExistPlaceholderStyles(this.ChangeFontForeground);
					}
					else if (e.Command is Telerik.Windows.Documents.RichTextBoxCommands.ChangeFontHighlightColorCommand)
					{
						ChangeExistPlaceholderStyles(ChangeFontBackground);
					}
				}

				// Reached for every command that was not cancelled or refused, so resized chips
				// are laid out again.
				richEditor.UpdateEditorLayout();
			}
			catch (Exception ex)
			{
				// Clearing the flag keeps a failed paste from making a later, unrelated document
				// change run the table reload.
				if (this.ViewModel != null) { this.ViewModel.IsDynamicTableCopyBegin = false; }
				_log.Error("Placeholder style apply failed.", ex);
			}
		}

		#endregion

		#region change placeholder styles

		/// <summary>
		/// Uses the same rule as OnPlaceholderAdd: the Tag of the selected size item, parsed
		/// invariantly, or the default size when nothing is selected.
		/// </summary>
		private void ChangeFontSize(TextBlock tb)
		{
			tb.FontSize = this.lstFontSize.SelectedIndex > -1
				? Convert.ToDouble(((RadRibbonComboBoxItem)this.lstFontSize.SelectedValue).Tag,
								   System.Globalization.CultureInfo.InvariantCulture)
				: this.DefaultPlaceholderFontSize;
		}

		/// <summary>
		/// Uses the selected list value's string as the family name, or
		/// DefaultPlaceholderFontFamily when nothing is selected.
		/// </summary>
		private void ChangeFontFamily(TextBlock tb)
		{
			tb.FontFamily = this.lstFontFamily.SelectedIndex > -1
				? new FontFamily(this.lstFontFamily.SelectedValue.ToString())
				: this.DefaultPlaceholderFontFamily;
		}

		/// <summary>
		/// Each toggle helper treats a null IsChecked as off, so underline is removed and italic
		/// and bold fall back to normal.
		/// </summary>
		private void ChangeTextDecoration(TextBlock tb)
		{
			tb.TextDecorations = this.btnUnderline.IsChecked != null && (Boolean)this.btnUnderline.IsChecked
				? TextDecorations.Underline
				: null;
		}

		private void ChangeFontStyle(TextBlock tb)
		{
			tb.FontStyle = this.btnItalic.IsChecked != null && (Boolean)this.btnItalic.IsChecked
				? FontStyles.Italic
				: FontStyles.Normal;
		}

		private void ChangeFontWeight(TextBlock tb)
		{
			tb.FontWeight = this.btnBold.IsChecked != null && (Boolean)this.btnBold.IsChecked
				? FontWeights.Bold
				: FontWeights.Normal;
		}

		/// <summary>
		/// Both colour helpers wrap the picker's current colour in a new brush each time they run.
		/// </summary>
		private void ChangeFontForeground(TextBlock tb)
		{
			tb.Foreground = new SolidColorBrush(this.colorPickerForeground.SelectedColor);
		}

		private void ChangeFontBackground(TextBlock tb)
		{
			tb.Background = new SolidColorBrush(this.colorPickerBackground.SelectedColor);
		}

		/// <summary>
		/// For each selected chip whose element is a Border wrapping a TextBlock, it applies the
		/// given change and then re-measures with unlimited space. The container is resized to the
		/// border's natural width plus 2 and its natural height. For example, a border measuring
		/// 80×18 gives a container of 82×18. Chips with any other shape are skipped.
		/// </summary>
		private void ChangeExistPlaceholderStyles(System.Action<TextBlock> changeStyleAction)
		{
			List<CopyableInlineUIContainer> selectedPlaceholders = this.GetInlineUIContainerFromSelection();

			foreach (CopyableInlineUIContainer placeholder in selectedPlaceholders)
			{
				if (placeholder?.UiElement is Border border)
				{
					if (border.Child is TextBlock textBlock)
					{
						changeStyleAction.Invoke(textBlock);
						textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
						textBlock.Arrange(new Rect(textBlock.DesiredSize));
						border.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
						Size size = new Size(border.DesiredSize.Width + 1, border.DesiredSize.Height);
						placeholder.Width = size.Width + 1;
						placeholder.Height = size.Height;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty list unless the selection has exactly one range with a start position.
		/// A multi-range selection therefore restyles no chips.
		/// </summary>
		private List<CopyableInlineUIContainer> GetInlineUIContainerFromSelection()
		{
			List<CopyableInlineUIContainer> selectedPlaceholder = new List<CopyableInlineUIContainer>();
			if (this.richEditor.Document.Selection != null && this.richEditor.Document.Selection.Ranges.Count == 1 &&
				this.richEditor.Document.Selection.Ranges.First != null &&
				this.richEditor.Document.Selection.Ranges.First.StartPosition != null)
			{
				if (this.richEditor.Document.Selection.GetSelectedBoxes() != null &&
					this.richEditor.Document.Selection.GetSelectedBoxes().Count() > 0)
				{
					foreach (InlineLayoutBox layoutBox in this.richEditor.Document.Selection.GetSelectedBoxes())
					{
						if (layoutBox.AssociatedInline is CopyableInlineUIContainer uiContainer)
						{
							selectedPlaceholder.Add(uiContainer);
						}
					}
				}
			}

			return selectedPlaceholder;
		}

		#endregion

		#region Change properties handlers

		/// <summary>
		/// A null Html is treated as an empty string. The document is replaced wholesale by the
		/// translator's output, and the guard is held around the swap so that OnDocumentChanged, if
		/// raised then, does not write Html back.
		/// </summary>
		private static void OnHtmlPropertyChanged(DependencyObject obj,
												  DependencyPropertyChangedEventArgs e)
		{
			PlaceHolderRichEditor control = obj as PlaceHolderRichEditor;

			if (control != null)
			{
				if (!control._textUpdating)
				{
					String newValue = e.NewValue as String ?? String.Empty;

					control._textUpdating = true;
					control.richEditor.Document = RichEditorTranslator.TranslateHtmlToRadDocument(newValue);
					control._textUpdating = false;

				}
			}
		}

		/// <summary>
		/// Copies only the fields that differ from their type defaults. A size of 0.0, a default
		/// FontWeight and a default Color (all channels zero) count as "not set" and leave the
		/// document value alone. Because OnHtmlPropertyChanged installs a new document, the style
		/// affects only the document present when DefaultStyle changes.
		/// </summary>
		private static void OnDefaultStyleChanged(DependencyObject obj,
												  DependencyPropertyChangedEventArgs e)
		{
			PlaceHolderRichEditor control = obj as PlaceHolderRichEditor;
			FormatSettings style = e.NewValue as FormatSettings;

			if (control != null && style != null)
			{
				SpanProperties documentStyle = control.richEditor.Document.Style.SpanStyle;

				if (style.FontFamily != null)
				{
					documentStyle.FontFamily = style.FontFamily;
				}

				if (!style.FontSize.Equals(0.0))
				{
					documentStyle.FontSize = style.FontSize;
				}

				if (!style.FontWeight.Equals(new FontWeight()))
				{
					documentStyle.FontWeight = style.FontWeight;
				}

				if (!style.ForegroundColor.Equals(new Color()))
				{
					documentStyle.ForeColor = style.ForegroundColor;
				}

				if (!style.BackgroundColor.Equals(new Color()))
				{
					documentStyle.HighlightColor = style.BackgroundColor;
				}
			}
		}

		#endregion

		#region change active tab

		private void TabControl_SelectionChanged(Object sender,
												 SelectionChangedEventArgs e)
		{
			// SelectionChanged bubbles up from nested selectors such as the combo boxes, so only
			// events raised by a TabControl itself are handled.
			if (e.Source is TabControl)
			{
				// The tab that was left is known only when exactly one item was removed; otherwise
				// it is treated as unknown and the HTML-to-document branch is skipped.
				TabItem removedTab = e.RemovedItems.Count == 1
					? e.RemovedItems[0] as TabItem
					: null;

				// go from html to xaml
				if (this.tabItemRadXaml.IsSelected && removedTab != null && removedTab == this.tabItemHtml
					&& !String.Equals(this.ViewModel.PreviousHtmlSource, this.Html, StringComparison.OrdinalIgnoreCase))
				{
					this.ViewModel.ShowError(String.Empty);
					_dicTables.Clear();
					ReloadDynamicTablesStructure();
					// Called directly with null arguments, which it does not read. It still does
					// nothing in read-only mode.
					this.OnDocumentChanged(null, null);
					this.ViewModel.PreviousHtmlSource = String.Empty;
					// go from xaml to html
				}
				else if (this.tabItemHtml.IsSelected)
				{
					// Entering the HTML tab records the current Html, so the comparison on leaving
					// can detect edits.
					this.ViewModel.PreviousHtmlSource = this.Html;
				}
			}
		}

		#endregion

		#region Dynamic Columns

		/// <summary>
		/// With the caret inside a table that has an id, the table is edited: its view model is
		/// found or deep-copied, and its current column widths are read back first. A table without
		/// an id raises DynamicTableNotFoundException, which is shown as an error. With the caret
		/// elsewhere, a new table is created. On OK the rebuilt table is inserted and recorded in
		/// the dictionaries.
		/// </summary>
		private void OnDynamicTableAdd(Object sender,
									   RoutedEventArgs e)
		{
			DynamicTableEditor dynTableEditor = null;
			Boolean isInternalAdd = true;
			try
			{
				List<Table> tableList = this.GetSelectedTables();
				if (tableList.Count == 1)
				{
					Table selectedTable = tableList.First();
					Guid id = GetDynamicTableID(selectedTable);

					if (id != Guid.Empty)
					{
						DynamicTableViewModel selectedDynTableVm = this.FindDynamicTableVmByID(id);
						this.UpdateDynamicTableViewModel(selectedDynTableVm, selectedTable);
						dynTableEditor = new DynamicTableEditor(selectedDynTableVm,
																ViewModel.ResourceDescriptor,
																ViewModel.ActivityModelItem,
																ViewModel.Prefix,
																false);
						isInternalAdd = false;
					}
					else
					{
						throw new DynamicTableNotFoundException("Could not find a dynamic table for update.");
					}
				}
				else
				{
					dynTableEditor = new DynamicTableEditor(ViewModel.ResourceDescriptor,
															ViewModel.ActivityModelItem,
															ViewModel.Prefix);
				}

				if (dynTableEditor != null && dynTableEditor.ShowDialog().Value)
				{
					// GetSelectedTables yields at most one table, so this runs only when an
					// existing table is being edited, and the editor's Delete runs before the new
					// table is inserted.
					if (!isInternalAdd || tableList.Count > 1)
					{
						this.richEditor.Delete(false);
					}
					Table table = InsertDynamicTable(dynTableEditor.ViewModel.DynamicTableViewModel);

					if (isInternalAdd)
					{
						// Dictionary.Add throws if the id is already present in either dictionary.
						// Edits instead overwrite the _dicTables entry by index.
						_dicTables.Add(dynTableEditor.ViewModel.DynamicTableViewModel.ID, table);
						ViewModel.DicCurrentLocaleDynamicTables.Add(dynTableEditor.ViewModel.DynamicTableViewModel.ID,
																	dynTableEditor.ViewModel.DynamicTableViewModel);
					}
					else
					{
						_dicTables[dynTableEditor.ViewModel.DynamicTableViewModel.ID] = table;
					}
				}

				// Both branches above either assign the editor or throw, so it is non-null here,
				// and its view model is released whether the dialog was accepted or cancelled.
				dynTableEditor.ViewModel = null;
			}
			catch (DynamicTableNotFoundException ex)
			{
				ViewModel.ShowError(ex.Message);
			}
		}


		private void richEditor_MouseMove(Object sender,
										  MouseEventArgs e)
		{
		}

		/// <summary>
		/// Double-clicking inside a table that has an id opens the editor, read-only when the view
		/// model is read-only. A table without an id is ignored here rather than reported. On OK
		/// the old table is removed from its parent and the editor's Delete runs. The rebuilt table
		/// is then inserted and replaces the map entry.
		/// </summary>
		private void richEditor_MouseDoubleClick(Object sender,
												 MouseButtonEventArgs e)
		{
			try
			{
				List<Table> tableList = this.GetSelectedTables();
				if (tableList.Count == 1)
				{
					DynamicTableEditor dynTableEditor = null;
					Table selectedTable = tableList.First();
					Guid id = GetDynamicTableID(selectedTable);

					if (id != Guid.Empty)
					{
						DynamicTableViewModel selectedDynTableVm = this.FindDynamicTableVmByID(id);
						this.UpdateDynamicTableViewModel(selectedDynTableVm, selectedTable);
						dynTableEditor = new DynamicTableEditor(selectedDynTableVm,
																ViewModel.ResourceDescriptor,
																ViewModel.ActivityModelItem,
																ViewModel.Prefix,
																ViewModel.IsReadOnly);

						if (dynTableEditor != null && dynTableEditor.ShowDialog().Value)
						{
							selectedTable.Parent.Children.Remove(selectedTable);
							this.richEditor.Delete(false);
							Table table = this.InsertDynamicTable(dynTableEditor.ViewModel.DynamicTableViewModel);
							_dicTables[dynTableEditor.ViewModel.DynamicTableViewModel.ID] = table;
						}

						dynTableEditor.ViewModel = null;
					}
				}
			}
			catch (DynamicTableNotFoundException ex)
			{
				ViewModel.ShowError(ex.Message);
			}
		}

		/// <summary>
		/// For each locale table view model with a tracked Table, copies the heights of row 0
		/// (header) and row 1 (data) into the view model. Tables built by InsertDynamicTable have
		/// exactly these two rows.
		/// </summary>
		private void UpdateViewModelRowHeightsBeforeSave()
		{
			foreach (KeyValuePair<Guid, DynamicTableViewModel> kvp in ViewModel.DicCurrentLocaleDynamicTables)
			{
				DynamicTableViewModel selectedDynTableVm = ViewModel.DicCurrentLocaleDynamicTables[kvp.Key];
				if (_dicTables.Count > 0 && _dicTables.ContainsKey(kvp.Key))
				{
					Table table = _dicTables[kvp.Key];
					List<TableRow> rows = table.Rows.ToArray().ToList();
					Double headerHeight = rows[0].Height;
					Double dataHeight = rows[1].Height;

					selectedDynTableVm.RowHeaderHeight = headerHeight;
					selectedDynTableVm.RowDataHeight = dataHeight;
				}
			}
		}

		/// <summary>
		/// Resolves each given table's view model, which may be a deep copy, retags the table with
		/// that view model's id and records it. A table without an id throws, which shows the error
		/// and skips the rest of the list. A duplicate id makes Add throw ArgumentException, which
		/// this catch does not handle. The stored row heights are then applied.
		/// </summary>
		private void ReloadCopiedDynamicTablesStructure(List<Table> tables)
		{
			try
			{
				if (_dicTables == null)
				{
					_dicTables = new Dictionary<Guid, Table>();
				}

				// init tables dictionary with new id
				foreach (Table table in tables)
				{
					Guid id = this.GetDynamicTableID(table);

					if (id != Guid.Empty)
					{
						DynamicTableViewModel selectedDynTableVm = this.FindDynamicTableVmByID(id);
						SetDynamicTableID(selectedDynTableVm.ID, table);
						_dicTables.Add(selectedDynTableVm.ID, table);
					}
					else
					{
						throw new DynamicTableNotFoundException("Could not find a dynamic table for update.");
					}
				}

				if (tables.Count > 0)
				{
					foreach (KeyValuePair<Guid, DynamicTableViewModel> kvp in ViewModel.DicCurrentLocaleDynamicTables)
					{
						DynamicTableViewModel dynTableVm = ViewModel.DicCurrentLocaleDynamicTables[kvp.Key];
						if (_dicTables.Count > 0 && _dicTables.ContainsKey(kvp.Key))
						{
							Table table = _dicTables[kvp.Key];
							List<TableRow> rows = table.Rows.ToArray().ToList();
							rows[0].Height = dynTableVm.RowHeaderHeight;
							rows[1].Height = dynTableVm.RowDataHeight;
						}
					}

					this.richEditor.UpdateLayout();
					this.richEditor.UpdateEditorLayout();
				}
			}
			catch (DynamicTableNotFoundException ex)
			{
				ViewModel.ShowError(ex.Message);
			}
		}

		/// <summary>
		/// Scans every table in the document. A table carrying an id that is not in the current
		/// locale gets a deep-copied view model and is retagged with the copy's id. Tables already
		/// in the locale, and tables without an id, are left alone. The stored heights and tags are
		/// reapplied, and the layout refreshed, only when at least one copy was made.
		/// </summary>
		private void ReloadDynamicTablesStructure()
		{
			try
			{
				List<Table> tables = GetAllTables();
				List<Table> copiedTeables = new List<Table>();
				if (_dicTables == null)
				{
					_dicTables = new Dictionary<Guid, Table>();
				}

				// init tables dictionary with new created id
				foreach (Table table in tables)
				{
					Guid id = GetDynamicTableID(table);

					if (id != Guid.Empty)
					{
						if (!ViewModel.IsDynamicTableContainedInCurrentLocale(id))
						{
							DynamicTableViewModel selectedDynTableVm = ViewModel.CreateDynamicTableDeepCopyFromExisting(id);
							SetDynamicTableID(selectedDynTableVm.ID, table);
							_dicTables.Add(selectedDynTableVm.ID, table);
							copiedTeables.Add(table);
						}
					}
				}

				if (copiedTeables.Count > 0)
				{
					foreach (KeyValuePair<Guid, DynamicTableViewModel> kvp in ViewModel.DicCurrentLocaleDynamicTables)
					{
						DynamicTableViewModel dynTableVm = ViewModel.DicCurrentLocaleDynamicTables[kvp.Key];
						if (_dicTables.Count > 0 && _dicTables.ContainsKey(kvp.Key))
						{
							Table table = _dicTables[kvp.Key];
							table.Tag = dynTableVm.ID.ToString();
							List<TableRow> rows = table.Rows.ToArray().ToList();
							rows[0].Height = dynTableVm.RowHeaderHeight;
							rows[1].Height = dynTableVm.RowDataHeight;
						}
					}

					this.richEditor.UpdateLayout();
					this.richEditor.UpdateEditorLayout();
				}
			}
			catch (DynamicTableNotFoundException ex)
			{
				ViewModel.ShowError(ex.Message);
			}
		}

		/// <summary>
		/// Runs through the view model's load callback. It discards the map, rebuilds it from the
		/// ids found in the document, and then pushes each view model's stored header and data
		/// heights back into the tables, rewriting each Tag from the view model's id.
		/// </summary>
		private void UpdateViewModelRowHeightsOnOpen()
		{
			List<Table> tables;
			_dicTables = new Dictionary<Guid, Table>();

			tables = GetAllTables();
			InitDynamicTablesDictionary(tables);
			if (_dicTables.Count > 0)
			{
				foreach (KeyValuePair<Guid, DynamicTableViewModel> kvp in ViewModel.DicCurrentLocaleDynamicTables)
				{
					DynamicTableViewModel selectedDynTableVm = ViewModel.DicCurrentLocaleDynamicTables[kvp.Key];
					if (_dicTables.ContainsKey(kvp.Key))
					{
						Table table = _dicTables[kvp.Key];
						table.Tag = selectedDynTableVm.ID.ToString();
						List<TableRow> rows = table.Rows.ToArray().ToList();
						rows[0].Height = selectedDynTableVm.RowHeaderHeight;
						rows[1].Height = selectedDynTableVm.RowDataHeight;
					}
				}

				this.richEditor.UpdateLayout();
				this.richEditor.UpdateEditorLayout();
			}
		}

		/// <summary>
		/// Tables without an id are skipped. Two tables carrying the same id make Add throw
		/// ArgumentException.
		/// </summary>
		private void InitDynamicTablesDictionary(List<Table> tables)
		{
			if (_dicTables == null)
			{
				_dicTables = new Dictionary<Guid, Table>();
			}

			tables.ForEach(t =>
						   {
							   Guid id = GetDynamicTableID(t);

							   if (id != Guid.Empty)
							   {
								   _dicTables.Add(id, t);
							   }
						   });
		}

		/// <summary>
		/// Reads the id from Table.Tag first; a non-empty Tag that is not a Guid makes the Guid
		/// constructor throw FormatException. Otherwise it falls back to the data-cell container's
		/// TextBlock Tag, with "TableID_" stripped, so "TableID_&lt;guid&gt;" yields that guid.
		/// Guid.Empty means no id was found.
		/// </summary>
		private Guid GetDynamicTableID(Table table)
		{
			Guid id;

			if (!String.IsNullOrEmpty(table.Tag))
			{
				id = new Guid(table.Tag);
			}
			else
			{
				id = Guid.Empty;
			}

			if (id == Guid.Empty)
			{
				DynamicCellInlineUIContainer uiContainer = PlaceHolderReplaceManager.FindRadTableDynamicContainer(table);
				if (uiContainer != null)
				{
					if (uiContainer.UiElement is Border dynamicBorder)
					{
						String idString = (dynamicBorder.Child as TextBlock).Tag.ToString().Replace("TableID_", String.Empty);
						id = new Guid(idString);
					}
				}
			}

			return id;
		}

		/// <summary>
		/// Writes the id to both places that GetDynamicTableID reads, the table Tag and the
		/// "TableID_"-prefixed TextBlock Tag, and returns the same id.
		/// </summary>
		private Guid SetDynamicTableID(Guid id,
									   Table table)
		{
			table.Tag = id.ToString();
			DynamicCellInlineUIContainer uiContainer = PlaceHolderReplaceManager.FindRadTableDynamicContainer(table);

			if (uiContainer != null)
			{
				if (uiContainer.UiElement is Border dynamicBorder)
				{
					(dynamicBorder.Child as TextBlock).Tag = $"{@"TableID_"}{id.ToString()}";
				}
			}

			return id;
		}

		/// <summary>
		/// Removes each table's id from the locale dictionary and from _dicTables. When the locale
		/// dictionary ends up empty, the whole locale entry is removed from
		/// DicDynamicTablesInLocales; this check also runs when the list of tables is empty.
		/// </summary>
		private void DeleteTables(List<Table> tables)
		{
			tables.ForEach(t =>
						   {
							   Guid id = GetDynamicTableID(t);
							   if (ViewModel.DicCurrentLocaleDynamicTables.ContainsKey(id))
							   {
								   ViewModel.DicCurrentLocaleDynamicTables.Remove(id);
							   }
							   if (_dicTables.ContainsKey(id))
							   {
								   _dicTables.Remove(id);
							   }
						   });

			if (ViewModel.DicCurrentLocaleDynamicTables.Count == 0)
			{
				ViewModel.DicDynamicTablesInLocales.Remove(ViewModel.CurrentLocale);
			}
		}

		/// <summary>
		/// Returns the locale's own view model when the id belongs to the current locale, and
		/// otherwise a deep copy made from an existing one.
		/// </summary>
		private DynamicTableViewModel FindDynamicTableVmByID(Guid id)
		{
			DynamicTableViewModel selectedDynTableVm = null;

			if (ViewModel.IsDynamicTableContainedInCurrentLocale(id))
			{
				selectedDynTableVm = ViewModel.DicCurrentLocaleDynamicTables[id];
			}
			else
			{
				selectedDynTableVm = ViewModel.CreateDynamicTableDeepCopyFromExisting(id);
			}

			return selectedDynTableVm;
		}


		/// <summary>
		/// Writes each column's current grid width back into MaskedWidth: Auto becomes "%", Fixed
		/// 120.4 becomes "120", and Percent 33.3 becomes "33%". Math.Round uses banker's rounding,
		/// so 12.5 gives 12. A column whose width is null keeps its old value.
		/// </summary>
		private void UpdateDynamicTableViewModel(DynamicTableViewModel selectedDynTableVm,
												 Table table)
		{
			foreach (DynamicColumnViewModel column in selectedDynTableVm.DynamicColumns)
			{
				TableWidthUnit width = table.GetGridColumnWidth(column.Index);

				if (width != null)
				{
					switch (width.Type)
					{
					case TableWidthUnitType.Auto:
						column.MaskedWidth = "%";
						break;
					case TableWidthUnitType.Fixed:
						column.MaskedWidth = Convert.ToInt32(Math.Round(width.Value, 0)).ToString();
						break;
					case TableWidthUnitType.Percent:
						column.MaskedWidth = String.Format("{0}%", Convert.ToInt32(Math.Round(width.Value, 0)).ToString());
						break;
					}
				}
			}
		}


		/// <summary>
		/// Returns the table around the caret, or null when the caret is not in a table.
		/// </summary>
		private Table GetSelectedTableForUpdate()
		{
			Table selectedTable = null;

			List<Table> tables = this.GetSelectedTables();

			if (tables.Count == 1)
			{
				selectedTable = tables.First();
			}

			return selectedTable;
		}

		private List<Table> GetAllTables()
		{
			return this.richEditor.Document.EnumerateChildrenOfType<Table>().ToList();
		}

		/// <summary>
		/// Walks up the Parent chain and returns the nearest enclosing Table, so a caret in a
		/// nested table yields the inner one.
		/// </summary>
		private Table FindParentTable(DocumentElement element)
		{
			while (element != null)
			{
				if (element is Table table)
				{
					return table;
				}

				element = element.Parent;
			}

			return null;
		}

		/// <summary>
		/// Despite the name, only the caret position is inspected, so the list has zero or one
		/// table. A caret with no current inline gives an empty list.
		/// </summary>
		private List<Table> GetSelectedTables()
		{
			List<Table> tables = new List<Table>();
			var position = this.richEditor.Document.CaretPosition;
			var currentObject = position.GetCurrentInline();
			Table table = this.FindParentTable(currentObject);
			if (table != null)
			{
				tables.Add(table);
			}

			return tables;
		}

		#region Table, Rows and Cells creation

		/// <summary>
		/// Builds a two-row table, header then data, with one column per dynamic column. It is
		/// tagged with the view model's id, has single borders, and either auto-fits at 100% or
		/// uses the fixed width. The data row gets the tallest cell height. The table is inserted
		/// at the caret and returned so callers can record it in _dicTables.
		/// </summary>
		private Table InsertDynamicTable(DynamicTableViewModel dynamicTableViewModel)
		{
			Int32 columnCount = dynamicTableViewModel.DynamicColumns.Count;
			Table tableToInsert = new Table(2, columnCount);
			tableToInsert.Tag = dynamicTableViewModel.ID.ToString();
			tableToInsert.Borders = new TableBorders(new Telerik.Windows.Documents.Model.Border(dynamicTableViewModel.BorderThikness,
																								 BorderStyle.Single,
																								 dynamicTableViewModel.BorderColor));

			if (dynamicTableViewModel.IsWidth100)
			{
				tableToInsert.LayoutMode = TableLayoutMode.AutoFit;
				tableToInsert.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Percent, 100);
			}
			else
			{
				tableToInsert.LayoutMode = TableLayoutMode.Fixed;
				tableToInsert.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Fixed,
																  dynamicTableViewModel.Width);
			}

			TableRow headerRow = tableToInsert.Rows.ToArray()[0];
			List<TableCell> headerCells = headerRow.Cells.ToArray().ToList();
			TableRow dataRow = tableToInsert.Rows.ToArray().ToList()[1];
			List<TableCell> dataCells = dataRow.Cells.ToArray().ToList();

			List<Double> columnHeights = new List<Double>();
			for (Int32 i = 0; i < dynamicTableViewModel.DynamicColumns.Count; ++i)
			{
				TableCell headerCell = headerCells[i];
				TableCell dataCell = dataCells[i];

				this.InitHeaderCell(headerCell, dynamicTableViewModel.DynamicColumns[i]);
				// The data cell's TextBlock is tagged with the model's IDWithPrefix, and the
				// returned heights feed UpdateRowHeight.
				Double cellHeight = this.InitDataCell(dynamicTableViewModel.Model.IDWithPrefix, dataCell, dynamicTableViewModel.DynamicColumns[i]);
				columnHeights.Add(cellHeight);
			}

			this.UpdateRowHeight(dynamicTableViewModel,
								 dataRow,
								 columnHeights);

			this.richEditor.InsertTable(tableToInsert);
			this.richEditor.UpdateEditorLayout();

			return tableToInsert;
		}

		/// <summary>
		/// The width rule is shared with InitDataCell. A flexible column with Width -1 becomes
		/// Auto, any other flexible width becomes a percentage (so 25 gives 25%), and a
		/// non-flexible column gets a fixed width. The table id is written to the cell, paragraph
		/// and span Tags.
		/// </summary>
		private void InitHeaderCell(TableCell headerCell,
									DynamicColumnViewModel columnVm)
		{
			if (columnVm.IsWidthFlexible)
			{
				if (columnVm.Width == -1.0)
				{
					headerCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Auto);
				}
				else
				{
					headerCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Percent, columnVm.Width);
				}
			}
			else
			{
				headerCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Fixed, columnVm.Width);
			}

			headerCell.TextAlignment = columnVm.Alignment;
			headerCell.VerticalAlignment = RadVerticalAlignment.Center;
			headerCell.Tag = columnVm.DynamicCellData.TableID.ToString();

			// there we can set alignment from controls editor (like "center" or "justify")
			Paragraph cellParagraph = new Paragraph();
			cellParagraph.Tag = columnVm.DynamicCellData.TableID.ToString();
			cellParagraph.TextAlignment = columnVm.Alignment;

			// there we can set various formatting styles for text
			headerCell.Blocks.Add(cellParagraph);
			headerCell.Background = columnVm.DynamicCellHeader.Background;
			Span cellSpan = new Span();
			cellSpan.Tag = columnVm.DynamicCellData.TableID.ToString();
			cellSpan.Text = columnVm.DynamicCellHeader.Value;
			cellSpan.ForeColor = columnVm.DynamicCellHeader.Foreground;
			cellSpan.FontSize = columnVm.DynamicCellHeader.FontSize;
			cellSpan.FontFamily = columnVm.DynamicCellHeader.FontFamily;
			cellSpan.FontWeight = columnVm.DynamicCellHeader.FontWeight;
			cellSpan.FontStyle = columnVm.DynamicCellHeader.FontStyle;
			// Underline is set only when the header decoration equals TextDecorations.Underline
			// under ==; any other decoration collection gives no underline.
			cellSpan.UnderlineDecoration = (columnVm.DynamicCellHeader.TextDecoration != null &&
											columnVm.DynamicCellHeader.TextDecoration == TextDecorations.Underline
												? UnderlineTypes.Line
												: null) as IUnderlineUIDecorationProvider;
			cellParagraph.Inlines.Add(cellSpan);
		}

		/// <summary>
		/// Embeds the column expression as a TextBlock inside a borderless Border, wrapped in a
		/// DynamicCellInlineUIContainer. The container size is the border's natural width plus 1 by
		/// the TextBlock's natural height minus 1. The returned cell height is the container's
		/// Height plus 10, so a container 19 high yields 29.
		/// </summary>
		private Double InitDataCell(String iDWithPrefix,
									TableCell dataCell,
									DynamicColumnViewModel columnVm)
		{
			Double cellHeight = 0.0;
			dataCell.Tag = columnVm.DynamicCellData.TableID.ToString();

			if (columnVm.IsWidthFlexible)
			{
				if (columnVm.Width == -1.0)
				{
					dataCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Auto);
				}
				else
				{
					dataCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Percent, columnVm.Width);
				}
			}
			else
			{
				dataCell.PreferredWidth = new TableWidthUnit(TableWidthUnitType.Fixed, columnVm.Width);
			}

			dataCell.TextAlignment = columnVm.Alignment;
			dataCell.VerticalAlignment = RadVerticalAlignment.Center;

			Paragraph cellParagraph = new Paragraph();
			cellParagraph.TextAlignment = columnVm.Alignment;
			dataCell.Blocks.Add(cellParagraph);
			dataCell.Background = columnVm.DynamicCellData.Background;
			TextBlock tb = new TextBlock
			{
				Text = columnVm.Expression,
				Tag = iDWithPrefix,
				FontSize = columnVm.DynamicCellData.FontSize,
				Background = new SolidColorBrush(columnVm.DynamicCellData.Background),
				Foreground = new SolidColorBrush(columnVm.DynamicCellData.Foreground),
				FontFamily = columnVm.DynamicCellData.FontFamily,
				FontWeight = columnVm.DynamicCellData.FontWeight,
				FontStyle = columnVm.DynamicCellData.FontStyle,
				TextDecorations = columnVm.DynamicCellData.TextDecoration
			};

			tb.VerticalAlignment = VerticalAlignment.Bottom;
			tb.HorizontalAlignment = PlaceHolderReplaceManager.ConvertRadTextAlignmentToHorAlignment(columnVm.Alignment);

			Border border = new Border();

			border.BorderThickness = new Thickness(0);
			border.BorderBrush = Brushes.Transparent;
			border.Background = new SolidColorBrush(columnVm.DynamicCellData.Background);
			border.VerticalAlignment = VerticalAlignment.Center;
			border.HorizontalAlignment = HorizontalAlignment.Center;
			border.Child = tb;
			border.Tag = columnVm.Index.ToString();
			// Measuring with unlimited space makes DesiredSize the natural size of the text, which
			// then sizes the container.
			border.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
			Size size = new Size(border.DesiredSize.Width + 1, tb.DesiredSize.Height - 1);

			DynamicCellInlineUIContainer uiContainer = new DynamicCellInlineUIContainer(border, size);
			cellParagraph.Tag = columnVm.DynamicCellData.TableID.ToString();
			cellParagraph.Inlines.Add(uiContainer);

			cellHeight = uiContainer.Height + 10;

			return cellHeight;
		}

		private void UpdateRowHeight(DynamicTableViewModel dynamicTableViewModel,
									 TableRow row,
									 List<Double> heights)
		{
			// fix heights for all columns in row to same biggest height
			Double rowHeight = heights.First();
			foreach (Double height in heights)
			{
				if (height > rowHeight)
				{
					rowHeight = height;
				}
			}
			// Only the data row passed in is resized, yet both stored view model heights, header
			// and data, are set to that same value.
			row.Height = rowHeight;

			dynamicTableViewModel.RowHeaderHeight = rowHeight;
			dynamicTableViewModel.RowDataHeight = rowHeight;
		}

		#endregion

		#endregion
	}
}
