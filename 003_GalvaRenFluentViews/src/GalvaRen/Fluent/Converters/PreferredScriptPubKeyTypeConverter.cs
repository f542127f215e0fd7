/*
 * Names each preferred address type for display. SegWit and Taproot reuse the UI script types'
 * names, so both lists show the same text; other values and null give null.
 */
using Avalonia.Data.Converters;
using GalvaRen.Models;

namespace GalvaRen.Fluent.Converters;

public static class PreferredScriptPubKeyTypeConverter
{
	public static readonly IValueConverter ToName = new FuncValueConverter<PreferredScriptPubKeyType?, string?>(x => x switch
	{
		PreferredScriptPubKeyType.Automatic => "Automatic",
		PreferredScriptPubKeyType.SegWit => Models.Wallets.ScriptType.SegWit.Name,
		PreferredScriptPubKeyType.Taproot => Models.Wallets.ScriptType.Taproot.Name,
		_ => null,
	});
}
