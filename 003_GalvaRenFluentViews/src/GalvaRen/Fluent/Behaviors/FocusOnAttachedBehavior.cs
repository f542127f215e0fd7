using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Gives the control the keyboard focus once it is shown.
/// </summary>
public class FocusOnAttachedBehavior : Behavior<Control>
{
	protected override void OnAttachedToVisualTree()
	{
		base.OnAttachedToVisualTree();
		Dispatcher.UIThread.Post(() => AssociatedObject?.Focus(), DispatcherPriority.Loaded);
	}
}
