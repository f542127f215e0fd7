using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

public static class IntConverter
{
	/// <summary>
	/// "+N" for a positive number; one way only (Run.Text binds both ways by default).
	/// </summary>
	public static readonly IValueConverter FPlusConverter = new FPlus();

	public static readonly IValueConverter IsNullOrZero = new FuncValueConverter<int?, bool>(value => value is null or 0);

	private sealed class FPlus : IValueConverter
	{
		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is int n && n > 0 ? $"+{n}" : value?.ToString();

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => BindingOperations.DoNothing;
	}
}
