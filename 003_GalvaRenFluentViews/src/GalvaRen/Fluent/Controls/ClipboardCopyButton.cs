/*
 * Styled as an AnimatedButton. When attached, it fills in the copy icons from resources unless
 * they are already set. On a click, the base class starts the icon animation first, and then Text
 * is written to the clipboard.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A copy icon that puts its Text on the clipboard.
/// </summary>
public class ClipboardCopyButton : AnimatedButton
{
	public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<ClipboardCopyButton, string?>(nameof(Text));

	protected override Type StyleKeyOverride => typeof(AnimatedButton);

	public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

	protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
	{
		base.OnAttachedToVisualTree(e);
		// A missing resource, or one that is not a Geometry, leaves the icon null. With a null
		// ClickIcon, the base click shows no animation.
		NormalIcon ??= this.FindResource("copy_regular") as Geometry;
		ClickIcon ??= this.FindResource("copy_confirmed") as Geometry;
	}

	protected override async void OnClick()
	{
		base.OnClick();
		if (TopLevel.GetTopLevel(this)?.Clipboard is { } clipboard && Text is { } text)
		{
			await clipboard.SetTextAsync(text);
		}
	}
}
