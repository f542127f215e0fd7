/*
 * Shows notifications at the bottom right of one window, at most four at once. Show does nothing
 * until SetNotificationManager has given it a host.
 */
using Avalonia.Controls;
using Avalonia.Controls.Notifications;

namespace GalvaRen.Fluent.Helpers;

public static class NotificationHelpers
{
	private static WindowNotificationManager? _notificationManager;

	public static void SetNotificationManager(TopLevel host)
	{
		_notificationManager = new WindowNotificationManager(host) { Position = NotificationPosition.BottomRight, MaxItems = 4 };
	}

	public static void Show(string title, string message, NotificationType type = NotificationType.Information, Action? onClick = null)
	{
		// A notification with a click action stays 10 seconds; without one, the null expiration
		// leaves the manager's default duration.
		_notificationManager?.Show(new Notification(title, message, type, onClick is null ? null : TimeSpan.FromSeconds(10), onClick));
	}
}
