namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// A kind of address the wallet makes, as the UI names it.
/// </summary>
public record ScriptType(string Name, string ShortName, GalvaRen.Wallets.ScriptType Type)
{
	public static readonly ScriptType SegWit = new("Native SegWit", "SW", GalvaRen.Wallets.ScriptType.SegWit);
	public static readonly ScriptType Taproot = new("Taproot", "TR", GalvaRen.Wallets.ScriptType.Taproot);

	public static ScriptType From(GalvaRen.Wallets.ScriptType type) => type == GalvaRen.Wallets.ScriptType.SegWit ? SegWit : Taproot;
}
