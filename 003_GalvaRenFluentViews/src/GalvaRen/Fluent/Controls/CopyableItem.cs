/*
 * Subscribes to its own DoubleTapped event in the constructor. Each double tap turns ContentToCopy
 * into text with ToString and writes that text to the top level's clipboard.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Content that copies ContentToCopy to the clipboard when it is double-clicked.
/// </summary>
public class CopyableItem : ContentControl
{
	public static readonly StyledProperty<object?> ContentToCopyProperty = AvaloniaProperty.Register<CopyableItem, object?>(nameof(ContentToCopy));

	public object? ContentToCopy { get => GetValue(ContentToCopyProperty); set => SetValue(ContentToCopyProperty, value); }

	protected override Type StyleKeyOverride => typeof(ContentControl);

	public CopyableItem()
	{
		DoubleTapped += async (_, _) => await CopyAsync();
	}

	private async Task CopyAsync()
	{
		// A null ContentToCopy, or no top level with a clipboard, copies nothing; a number 42 is
		// copied as "42".
		if (ContentToCopy?.ToString() is { } text && TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard)
		{
			await clipboard.SetTextAsync(text);
		}
	}
}
