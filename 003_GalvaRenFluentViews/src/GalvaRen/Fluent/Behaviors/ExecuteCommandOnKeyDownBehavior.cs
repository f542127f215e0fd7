/*
 * Hooks the attached control's key-down routed event in the bubble phase. On a match it marks the
 * event handled and runs the command with a null parameter. The handler is removed again on
 * detach.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Runs Command when KeyGesture is pressed inside the control and nothing in it has handled the key.
/// </summary>
public class ExecuteCommandOnKeyDownBehavior : Behavior<Control>
{
	public static readonly StyledProperty<KeyGesture?> KeyGestureProperty = AvaloniaProperty.Register<ExecuteCommandOnKeyDownBehavior, KeyGesture?>(nameof(KeyGesture));
	public static readonly StyledProperty<ICommand?> CommandProperty = AvaloniaProperty.Register<ExecuteCommandOnKeyDownBehavior, ICommand?>(nameof(Command));

	public KeyGesture? KeyGesture { get => GetValue(KeyGestureProperty); set => SetValue(KeyGestureProperty, value); }

	public ICommand? Command { get => GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

	protected override void OnAttached()
	{
		base.OnAttached();
		// Registered without handledEventsToo, so a key that a child control already handled never
		// reaches OnKeyDown.
		AssociatedObject!.AddHandler(InputElement.KeyDownEvent, OnKeyDown, RoutingStrategies.Bubble);
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.RemoveHandler(InputElement.KeyDownEvent, OnKeyDown);
	}

	private void OnKeyDown(object? sender, KeyEventArgs e)
	{
		// Both checks must be true. A null gesture, a null command, or a command that cannot
		// execute leaves the key unhandled, so it keeps bubbling.
		if (KeyGesture?.Matches(e) == true && Command?.CanExecute(null) == true)
		{
			// Marking the event handled keeps handlers further up the tree from acting on the same
			// key.
			e.Handled = true;
			Command.Execute(null);
		}
	}
}
