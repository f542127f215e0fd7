using Avalonia;
using Avalonia.Controls;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A tile of the wallet page: a title, the content, and an optional line at the bottom.
/// </summary>
public class TileControl : ContentControl
{
	public static readonly StyledProperty<string?> TitleProperty = AvaloniaProperty.Register<TileControl, string?>(nameof(Title));
	public static readonly StyledProperty<object?> BottomContentProperty = AvaloniaProperty.Register<TileControl, object?>(nameof(BottomContent));
	public static readonly StyledProperty<bool> IsBottomContentVisibleProperty = AvaloniaProperty.Register<TileControl, bool>(nameof(IsBottomContentVisible), true);

	public string? Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

	public object? BottomContent { get => GetValue(BottomContentProperty); set => SetValue(BottomContentProperty, value); }

	public bool IsBottomContentVisible { get => GetValue(IsBottomContentVisibleProperty); set => SetValue(IsBottomContentVisibleProperty, value); }
}
