/*
 * Picks one of three brushes set on the converter by comparing a bound number with zero.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace GalvaRen.Fluent.Converters;

/// <summary>
/// A number to the brush of its sign.
/// </summary>
public class DiffToBrushConverter : IValueConverter
{
	public IBrush? PositiveBrush { get; set; }

	public IBrush? NegativeBrush { get; set; }

	public IBrush? ZeroBrush { get; set; }

	/// <summary>
	/// Null counts as zero. The value is converted to decimal with the binding's culture, so a
	/// number given as text is parsed the way that culture writes numbers, and a value that is not
	/// a number throws.
	/// </summary>
	public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
		System.Convert.ToDecimal(value ?? 0, culture) switch
		{
			> 0 => PositiveBrush,
			< 0 => NegativeBrush,
			_ => ZeroBrush
		};

	public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
}
