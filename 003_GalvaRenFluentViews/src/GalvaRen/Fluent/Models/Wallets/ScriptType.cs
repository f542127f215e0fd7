namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// The kind of address a key makes, as the UI names it.
/// </summary>
public record ScriptType(string Name, string ShortName)
{
	public static ScriptType SegWit { get; } = new("Native SegWit", "SW");

	public static ScriptType Taproot { get; } = new("Taproot", "TR");

	public static ScriptType From(GalvaRen.Wallets.ScriptType type) => type == GalvaRen.Wallets.ScriptType.Taproot ? Taproot : SegWit;
}
