/*
 * Extends TextBox so that Shift+Enter runs the bound command and Up/Down browse the bound history.
 * Every other key, plain Enter included, goes to the base TextBox. _historyIndex is -1 when not
 * browsing; otherwise it is the history entry shown.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace GalvaRen.Fluent.ViewModels.Scheme;

/// <summary>
/// The console's input: Shift+Enter runs Command, Enter is a newline, and Up/Down on the first/last
/// line walk CommandHistory.
/// </summary>
public class SchemeEditorTextBox : TextBox
{
	public static readonly StyledProperty<ICommand?> CommandProperty = AvaloniaProperty.Register<SchemeEditorTextBox, ICommand?>(nameof(Command));
	public static readonly StyledProperty<IList<string>?> CommandHistoryProperty = AvaloniaProperty.Register<SchemeEditorTextBox, IList<string>?>(nameof(CommandHistory));

	private int _historyIndex = -1;

	/// <summary>
	/// Keeps TextBox's styles and template applying to this subclass.
	/// </summary>
	protected override Type StyleKeyOverride => typeof(TextBox);

	public ICommand? Command { get => GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

	public IList<string>? CommandHistory { get => GetValue(CommandHistoryProperty); set => SetValue(CommandHistoryProperty, value); }

	protected override void OnKeyDown(KeyEventArgs e)
	{
		var text = Text ?? "";
		if (e.Key == Key.Enter && e.KeyModifiers.HasFlag(KeyModifiers.Shift))
		{
			_historyIndex = -1;
			if (Command?.CanExecute(null) == true)
			{
				Command.Execute(null);
			}
			e.Handled = true;
		}
		else if (e.Key == Key.Up && !text[..Math.Min(CaretIndex, text.Length)].Contains('\n') && CommandHistory is { Count: > 0 } history)
		{
			// Reached only when no newline precedes the caret, so the caret is on the first line.
			// Example with history [a, b, c]: Up shows c (index 2), then b, then a, and then stays
			// on a.
			_historyIndex = _historyIndex < 0 ? history.Count - 1 : Math.Max(0, _historyIndex - 1);
			ShowHistory(history[_historyIndex]);
			e.Handled = true;
		}
		else if (e.Key == Key.Down && !text[Math.Min(CaretIndex, text.Length)..].Contains('\n') && _historyIndex >= 0 && CommandHistory is { } list)
		{
			// Past the last entry the box empties and browsing ends. What was typed before
			// browsing is not restored.
			_historyIndex++;
			ShowHistory(_historyIndex < list.Count ? list[_historyIndex] : "");
			_historyIndex = _historyIndex < list.Count ? _historyIndex : -1;
			e.Handled = true;
		}

		if (!e.Handled)
		{
			base.OnKeyDown(e);
		}
	}

	private void ShowHistory(string text)
	{
		Text = text;
		CaretIndex = text.Length;
	}
}
