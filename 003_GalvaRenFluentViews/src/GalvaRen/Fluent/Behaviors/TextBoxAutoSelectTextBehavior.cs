using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Selects the whole text when the text box gets the focus.
/// </summary>
public class TextBoxAutoSelectTextBehavior : Behavior<TextBox>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.GotFocus += OnGotFocus;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.GotFocus -= OnGotFocus;
	}

	private void OnGotFocus(object? sender, GotFocusEventArgs e) => AssociatedObject?.SelectAll();
}
