/*
 * While attached, the behavior subscribes to the application's active state from
 * ApplicationHelper. Each switch to active posts a clipboard check to the UI thread. If the
 * trimmed clipboard text is non-empty and differs from CurrentAddress, the FlashAnimation class is
 * added to the button, and a one-shot timer removes it 1.5 seconds later.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;
using GalvaRen.Fluent.Helpers;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Flashes the paste button (adds the FlashAnimation class for a moment) when the main window becomes active
/// with clipboard text that differs from the address already entered.
/// </summary>
public class PasteButtonFlashBehavior : Behavior<Button>
{
	/// <summary>
	/// Names the style class that is toggled on the button; it defaults to "flash".
	/// </summary>
	public static readonly StyledProperty<string> FlashAnimationProperty = AvaloniaProperty.Register<PasteButtonFlashBehavior, string>(nameof(FlashAnimation), "flash");
	public static readonly StyledProperty<string?> CurrentAddressProperty = AvaloniaProperty.Register<PasteButtonFlashBehavior, string?>(nameof(CurrentAddress));

	private IDisposable? _subscription;

	public string FlashAnimation { get => GetValue(FlashAnimationProperty); set => SetValue(FlashAnimationProperty, value); }

	public string? CurrentAddress { get => GetValue(CurrentAddressProperty); set => SetValue(CurrentAddressProperty, value); }

	protected override void OnAttached()
	{
		base.OnAttached();
		_subscription = ApplicationHelper.Instance.IsActive.Subscribe(active =>
		{
			if (active)
			{
				Dispatcher.UIThread.Post(FlashAsync);
			}
		});
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		_subscription?.Dispose();
	}

	private async void FlashAsync()
	{
		// Nothing happens if the behavior has detached or the button is not in a top level that
		// has a clipboard.
		if (AssociatedObject is not { } button || TopLevel.GetTopLevel(button)?.Clipboard is not { } clipboard)
		{
			return;
		}

		// The text is trimmed before the comparison, so "abc " on the clipboard against an entered
		// "abc" does not flash.
		var text = (await clipboard.TryGetTextAsync())?.Trim();
		if (!string.IsNullOrEmpty(text) && text != CurrentAddress)
		{
			button.Classes.Add(FlashAnimation);
			DispatcherTimer.RunOnce(() => button.Classes.Remove(FlashAnimation), TimeSpan.FromSeconds(1.5));
		}
	}
}
