using NBitcoin;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// What the pages of the add-wallet flow have gathered so far.
/// </summary>
public class WalletCreationOptions
{
	public string WalletName { get; set; } = "";

	public Mnemonic? Mnemonic { get; set; }

	public byte[]? MasterSecret { get; set; }

	public IReadOnlyList<string[]> Shares { get; set; } = [];

	/// <summary>
	/// The words the user confirms: the recovery words, or the first share.
	/// </summary>
	public string[] BackupWords => Mnemonic?.Words ?? Shares[0];

	public ExtKey GetMasterKey(string password) =>
		Mnemonic is not null ? Mnemonic.DeriveExtKey(password) : ExtKey.CreateFromSeed(MasterSecret!);
}
