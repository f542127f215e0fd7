/*
 * Intercepts the text box's paste event and marks it handled so the default paste does not run. It
 * then reads the clipboard, drops every whitespace character, and raises the rest as a text input
 * event on the box.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Pastes the clipboard text into the text box without its whitespace.
/// </summary>
public class WhitespacePasteRemovalBehavior : Behavior<TextBox>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.AddHandler(TextBox.PastingFromClipboardEvent, OnPasting, RoutingStrategies.Bubble);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RemoveHandler(TextBox.PastingFromClipboardEvent, OnPasting);
	}

	private async void OnPasting(object? sender, RoutedEventArgs e)
	{
		if (AssociatedObject is not { } textBox || TopLevel.GetTopLevel(textBox)?.Clipboard is not { } clipboard)
		{
			return;
		}

		// Handled is set before the await; after the await, the event would already have finished
		// routing and the default paste would have run.
		e.Handled = true;
		var text = string.Concat((await clipboard.TryGetTextAsync() ?? "").Where(c => !char.IsWhiteSpace(c)));
		if (text.Length > 0)
		{
			// Raising a text input event sends the cleaned text through the box's normal input
			// path at the caret. Text that was all whitespace raises nothing.
			textBox.RaiseEvent(new TextInputEventArgs { RoutedEvent = InputElement.TextInputEvent, Text = text });
		}
	}
}
