using System.Globalization;
using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

/// <summary>
/// True when the bound enum value equals the converter parameter.
/// </summary>
public class EnumToBoolConverter : IValueConverter
{
	public static EnumToBoolConverter Instance { get; } = new();

	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => Equals(value, parameter);

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
