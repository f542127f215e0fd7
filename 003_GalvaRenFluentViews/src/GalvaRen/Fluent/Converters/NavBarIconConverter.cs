using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace GalvaRen.Fluent.Converters;

/// <summary>
/// Turns an icon name into the geometry of that name in the program's resources.
/// </summary>
public class NavBarIconConverter : IValueConverter
{
	public static NavBarIconConverter Instance { get; } = new();

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		value is string name && Application.Current!.TryGetResource(name, Application.Current.ActualThemeVariant, out var resource) ? resource as Geometry : null;

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
