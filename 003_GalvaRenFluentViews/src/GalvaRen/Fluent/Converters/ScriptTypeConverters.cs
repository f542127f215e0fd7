/*
 * Shows a script type's display name, or null when none is bound.
 */
using Avalonia.Data.Converters;
using GalvaRen.Fluent.Models.Wallets;

namespace GalvaRen.Fluent.Converters;

public static class ScriptTypeConverters
{
	public static readonly IValueConverter ToName = new FuncValueConverter<ScriptType?, string?>(x => x?.Name);
}
