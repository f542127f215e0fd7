/*
 * Handles text input in the tunnel phase, before the text box itself inserts the text, and strips
 * whitespace from what was typed.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Drops whitespace typed into the text box.
/// </summary>
public class WhitespaceInputRemovalBehavior : Behavior<TextBox>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.AddHandler(InputElement.TextInputEvent, OnTextInput, RoutingStrategies.Tunnel);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RemoveHandler(InputElement.TextInputEvent, OnTextInput);
	}

	private static void OnTextInput(object? sender, TextInputEventArgs e)
	{
		e.Text = string.Concat((e.Text ?? "").Where(c => !char.IsWhiteSpace(c)));
		// If only whitespace was typed, for example " ", the text becomes empty and the event is
		// marked handled, so nothing is inserted.
		e.Handled = e.Text.Length == 0;
	}
}
