/*
 * Moves the focus from a text box to the next control in tab order once focused typing leaves it
 * non-empty and free of validation errors; attaching and detaching hook and unhook the text-change
 * handler.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Moves the focus to the next control once the text box holds text without a validation error.
/// </summary>
public class FocusNextWhenValidBehavior : Behavior<TextBox>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.PropertyChanged += OnPropertyChanged;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.PropertyChanged -= OnPropertyChanged;
	}

	private void OnPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
	{
		// Text set while the box lacks focus, or emptied, never moves the focus.
		if (e.Property != TextBox.TextProperty || AssociatedObject is not { IsFocused: true } textBox || string.IsNullOrEmpty(textBox.Text))
		{
			return;
		}

		// Posted, so errors and focus are read after the change settles; focus is checked again
		// there.
		Dispatcher.UIThread.Post(() =>
		{
			if (!DataValidationErrors.GetHasErrors(textBox) && textBox.IsFocused)
			{
				KeyboardNavigationHandler.GetNext(textBox, NavigationDirection.Next)?.Focus();
			}
		});
	}
}
