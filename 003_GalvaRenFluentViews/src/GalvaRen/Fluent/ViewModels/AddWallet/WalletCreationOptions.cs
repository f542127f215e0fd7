using GalvaRen.Crypto;
using GalvaRen.Fluent.ViewModels.AddWallet.Create;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// What the pages of the add-wallet flow have gathered so far.
/// </summary>
public class WalletCreationOptions
{
	public string WalletName { get; set; } = "";

	public Mnemonic? Mnemonic { get; set; }

	/// <summary>
	/// A threshold of a multi-share backup's shares: with the passphrase they give the master secret.
	/// </summary>
	public IReadOnlyList<string> SecretShares { get; set; } = [];

	public IReadOnlyList<string[]> Shares { get; set; } = [];

	public int MinGapLimit { get; set; } = WalletFile.DefaultMinGapLimit;

	/// <summary>
	/// The page that follows the wallet's name: the backup type for a new wallet.
	/// </summary>
	public Func<WalletCreationOptions, RoutableViewModel> AfterName { get; init; } = options => new WalletBackupTypeViewModel(options);

	/// <summary>
	/// The words the user confirms: the recovery words, or the first share.
	/// </summary>
	public string[] BackupWords => Mnemonic?.Words ?? Shares[0];

	public ExtKey GetMasterKey(string password) =>
		Mnemonic is not null ? Mnemonic.DeriveExtKey(password) : ExtKey.CreateFromSeed(Slip39.Combine(SecretShares, password));

	/// <summary>
	/// Asks for the password, makes the wallet file and shows the success page, from the given page.
	/// </summary>
	public async Task CreateWalletAsync(RoutableViewModel page)
	{
		var password = await page.NavigateDialogAsync(new CreatePasswordDialogViewModel(), page.CurrentTarget);
		if (password.Kind != DialogResultKind.Normal)
		{
			return;
		}

		page.IsBusy = true;
		try
		{
			var wallet = await Task.Run(() => WalletKeys.Create(WalletName, GetMasterKey(password.Result!), password.Result!, Services.Network));
			wallet.MinGapLimit = MinGapLimit;
			page.Navigate().To(new AddedWalletPageViewModel(wallet));
		}
		finally
		{
			page.IsBusy = false;
		}
	}
}
