namespace GalvaRen.Models;

/// <summary>
/// The script type of the wallet's change outputs: Automatic takes the type of the payment's destination
/// where the wallet has it, otherwise the wallet's preferred type.
/// </summary>
public enum PreferredScriptPubKeyType
{
	Automatic,
	SegWit,
	Taproot
}
