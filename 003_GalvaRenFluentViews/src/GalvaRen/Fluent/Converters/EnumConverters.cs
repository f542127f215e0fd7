using System.Text.RegularExpressions;
using Avalonia.Data.Converters;

namespace GalvaRen.Fluent.Converters;

public static class EnumConverters
{
	/// <summary>
	/// Writes an enum value's name as words: EnabledOnlyRunning becomes "Enabled only running".
	/// </summary>
	public static readonly IValueConverter ToFriendlyName = new FuncValueConverter<Enum?, string?>(x =>
		x is null ? null : Regex.Replace(x.ToString(), "(?<=[a-z0-9])([A-Z])", m => " " + m.Value.ToLowerInvariant()));
}
