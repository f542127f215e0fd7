using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

public static class IntConverter
{
	public static readonly IValueConverter FPlusConverter = new FuncValueConverter<int?, string>(value => value is > 0 ? $"+{value}" : $"{value}");

	public static readonly IValueConverter IsNullOrZero = new FuncValueConverter<int?, bool>(value => value is null or 0);
}
