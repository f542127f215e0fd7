using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Moves the focus to the next control in tab order.
/// </summary>
public class FocusNextControlAction : StyledElementAction
{
	public override object Execute(object? sender, object? parameter)
	{
		if (sender is InputElement element && KeyboardNavigationHandler.GetNext(element, NavigationDirection.Next) is { } next)
		{
			Dispatcher.UIThread.Post(() => next.Focus(NavigationMethod.Tab), DispatcherPriority.Input);
		}

		return true;
	}
}
