/*
 * Turns a bool into full opacity or full transparency for bindings.
 */
using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

public static class BoolOpacityConverters
{
	public static readonly IValueConverter BoolToOpacity = new FuncValueConverter<bool, double>(x => x ? 1.0 : 0.0);
}
