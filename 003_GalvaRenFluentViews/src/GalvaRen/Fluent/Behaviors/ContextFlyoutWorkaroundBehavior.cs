using Avalonia.Controls;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Closes the context menus and flyouts left open when the window loses the focus, as they would
/// otherwise stay over other windows.
/// </summary>
public class ContextFlyoutWorkaroundBehavior : Behavior<Window>
{
	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.Deactivated += OnDeactivated;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.Deactivated -= OnDeactivated;
	}

	private void OnDeactivated(object? sender, EventArgs e)
	{
		foreach (var control in AssociatedObject!.GetVisualDescendants().OfType<Control>())
		{
			if (control.ContextFlyout is { IsOpen: true } flyout)
			{
				flyout.Hide();
			}

			control.ContextMenu?.Close();
		}
	}
}
