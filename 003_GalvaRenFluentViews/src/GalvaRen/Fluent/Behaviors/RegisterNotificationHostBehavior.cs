using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using GalvaRen.Fluent.Helpers;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Makes the window that holds the control the host of the program's notifications.
/// </summary>
public class RegisterNotificationHostBehavior : Behavior<Control>
{
	protected override void OnAttachedToVisualTree()
	{
		base.OnAttachedToVisualTree();
		if (TopLevel.GetTopLevel(AssociatedObject) is { } topLevel)
		{
			NotificationHelpers.SetNotificationManager(topLevel);
		}
	}
}
