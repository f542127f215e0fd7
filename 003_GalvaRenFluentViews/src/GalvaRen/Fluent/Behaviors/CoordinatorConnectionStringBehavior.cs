using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Xaml.Interactivity;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Models;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// When the window is activated with a coordinator connection string on the clipboard, offers to
/// use its coordinator; clicking the notification sets the coordinator setting.
/// </summary>
public class CoordinatorConnectionStringBehavior : Behavior<Window>
{
	private string? _lastOffered;

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.Activated += OnActivated;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.Activated -= OnActivated;
	}

	private async void OnActivated(object? sender, EventArgs e)
	{
		var text = AssociatedObject?.Clipboard is { } clipboard ? await clipboard.TryGetTextAsync() : null;
		if (text == _lastOffered || CoordinatorConnectionString.Parse(text) is not { } connection || Services.Config.IsOverridden
			|| connection.CoordinatorUri == Services.Config.CoordinatorUri
			|| (connection.Network is { } network && !network.Equals(Services.Network.Name, StringComparison.OrdinalIgnoreCase)))
		{
			return;
		}

		_lastOffered = text;
		NotificationHelpers.Show("Coordinator connection string", $"Click to use the coordinator {connection.CoordinatorUri} (after a restart).", onClick: () => Services.Config.CoordinatorUri = connection.CoordinatorUri);
	}
}
