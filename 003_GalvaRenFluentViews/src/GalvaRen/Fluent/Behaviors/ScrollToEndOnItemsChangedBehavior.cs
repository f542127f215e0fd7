/*
 * Subscribes to the items collection's change notifications. For any kind of change, it posts a
 * ScrollToEnd call at Background priority, below layout and rendering, so the call runs after the
 * new items have been laid out.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Scrolls the given ScrollViewer to its end whenever the items control gets or loses items.
/// </summary>
public class ScrollToEndOnItemsChangedBehavior : Behavior<ItemsControl>
{
	public static readonly StyledProperty<ScrollViewer?> ScrollViewerProperty = AvaloniaProperty.Register<ScrollToEndOnItemsChangedBehavior, ScrollViewer?>(nameof(ScrollViewer));

	public ScrollViewer? ScrollViewer { get => GetValue(ScrollViewerProperty); set => SetValue(ScrollViewerProperty, value); }

	protected override void OnAttached()
	{
		base.OnAttached();
		AssociatedObject!.Items.CollectionChanged += OnItemsChanged;
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		AssociatedObject!.Items.CollectionChanged -= OnItemsChanged;
	}

	/// <summary>
	/// ScrollViewer is read when the posted call runs, and a null one means no scroll. Replace,
	/// move and reset notifications trigger it too.
	/// </summary>
	private void OnItemsChanged(object? sender, NotifyCollectionChangedEventArgs e) =>
		Dispatcher.UIThread.Post(() => ScrollViewer?.ScrollToEnd(), DispatcherPriority.Background);
}
