using Avalonia.Controls;
using Avalonia.Controls.Notifications;

namespace GalvaRen.Fluent.Helpers;

public static class NotificationHelpers
{
	private static WindowNotificationManager? NotificationManager;

	public static void SetNotificationManager(TopLevel host)
	{
		NotificationManager = new WindowNotificationManager(host) { Position = NotificationPosition.BottomRight, MaxItems = 4 };
	}

	public static void Show(string title, string message, NotificationType type = NotificationType.Information, Action? onClick = null)
	{
		NotificationManager?.Show(new Notification(title, message, type, onClick is null ? null : TimeSpan.FromSeconds(10), onClick));
	}
}
