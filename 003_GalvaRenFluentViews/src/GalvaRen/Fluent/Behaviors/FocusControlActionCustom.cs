/*
 * An interaction action that posts the focus call to the UI dispatcher at Input priority instead
 * of focusing at once. Execute always returns true, whether or not anything gets focused.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Focuses TargetControl once the current input has been handled.
/// </summary>
public class FocusControlActionCustom : StyledElementAction
{
	public static readonly StyledProperty<Control?> TargetControlProperty = AvaloniaProperty.Register<FocusControlActionCustom, Control?>(nameof(TargetControl));

	public Control? TargetControl { get => GetValue(TargetControlProperty); set => SetValue(TargetControlProperty, value); }

	public override object Execute(object? sender, object? parameter)
	{
		// TargetControl is read when the posted call runs, not when Execute is called; if it is
		// null then, nothing is focused.
		Dispatcher.UIThread.Post(() => TargetControl?.Focus(), DispatcherPriority.Input);
		return true;
	}
}
