/*
 * Builds a button whose content is a vertical stack of a path icon over centred, wrapping text.
 * Both children bind to the button's own styled properties, so setting Text, Icon or IconSize
 * updates the tile.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// A square button with a large icon above its text.
/// </summary>
public class TileButton : Button
{
	public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<TileButton, string?>(nameof(Text));
	public static readonly StyledProperty<Geometry?> IconProperty = AvaloniaProperty.Register<TileButton, Geometry?>(nameof(Icon));
	/// <summary>
	/// The icon's width and height both bind to this value, so the icon stays square; it starts at
	/// 40.
	/// </summary>
	public static readonly StyledProperty<double> IconSizeProperty = AvaloniaProperty.Register<TileButton, double>(nameof(IconSize), 40);

	public TileButton()
	{
		HorizontalContentAlignment = HorizontalAlignment.Center;
		VerticalContentAlignment = VerticalAlignment.Center;
		// The content is built once here, and assigning Content later drops the icon and text
		// bindings.
		Content = new StackPanel
		{
			Spacing = 15,
			Children =
			{
				new PathIcon { [!PathIcon.DataProperty] = this[!IconProperty], [!WidthProperty] = this[!IconSizeProperty], [!HeightProperty] = this[!IconSizeProperty] },
				new TextBlock { [!TextBlock.TextProperty] = this[!TextProperty], TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center },
			},
		};
	}

	public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }

	public Geometry? Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }

	public double IconSize { get => GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
}
