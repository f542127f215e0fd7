/*
 * Drives the wallet settings, rename, recovery-word, key-info and stats pages through their view
 * models on the headless Avalonia app. Each test logs into a new wallet with the password "pw",
 * added to the shared Services.WalletManager. Commands are executed directly. Results that arrive
 * later are polled with WaitAsync, which also runs pending UI-thread jobs. Dialogs are read from
 * DialogScreen or CompactDialogScreen, and funds come from the LocalChain behind
 * Services.Blockchain.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced;
using GalvaRen.Fluent.ViewModels.Wallets.Advanced.WalletInfo;
using GalvaRen.Fluent.ViewModels.Wallets.Settings;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

public class WalletSettingsTests
{
	/// <summary>
	/// Same login steps as TestWallets.OpenNewWalletAsync, but it also returns the Mnemonic so
	/// tests can derive the expected keys or type the words back. The GUID in the name keeps it
	/// apart from wallets that other tests add to the shared manager.
	/// </summary>
	private static async Task<(MainViewModel Main, WalletViewModel Page, Mnemonic Words)> OpenWalletAsync()
	{
		var name = $"Wallet {Guid.NewGuid():N}";
		var words = new Mnemonic(Wordlist.English, WordCount.Twelve);
		Services.WalletManager.Add(WalletKeys.Create(name, words.DeriveExtKey("pw"), "pw", Services.Network));
		var main = new MainViewModel();
		main.NavBar.SelectedWallet = main.NavBar.Wallets.Single(w => w.Name == name);
		var login = Assert.IsType<LoginViewModel>(main.MainScreen.CurrentPage);
		login.Password = "pw";
		login.NextCommand!.Execute(null);
		await WaitAsync(() => main.MainScreen.CurrentPage is WalletViewModel);
		return (main, Assert.IsType<WalletViewModel>(main.MainScreen.CurrentPage), words);
	}

	/// <summary>
	/// WaitAsync gives up quietly after its tries, so Assert.IsType is what fails the test when the
	/// dialog never shows.
	/// </summary>
	private static async Task<T> WaitForDialogAsync<T>(MainViewModel main)
	{
		await WaitAsync(() => main.CompactDialogScreen.CurrentPage is T);
		return Assert.IsType<T>(main.CompactDialogScreen.CurrentPage);
	}

	[AvaloniaFact]
	public async Task RenameRefusesEmptyAndTakenNamesAndMovesTheFile()
	{
		var (main, page, _) = await OpenWalletAsync();
		var other = $"Other {Guid.NewGuid():N}";
		// A second wallet whose name the settings dialog must refuse.
		Services.WalletManager.Add(WalletKeys.Create(other, new ExtKey(), "pw", Services.Network));
		var oldName = page.Name;

		page.Actions.Single(a => a.Title == "Wallet Settings").Command.Execute(null);
		var settings = Assert.IsType<WalletSettingsViewModel>(main.DialogScreen.CurrentPage);
		// The name differs from the existing one only in case, and the test still expects it to be
		// refused.
		settings.WalletName = other.ToUpperInvariant();
		settings.NextCommand!.Execute(null);
		// On refusal the dialog stays current and the error is attached to the WalletName
		// property.
		Assert.Same(settings, main.DialogScreen.CurrentPage);
		Assert.NotEmpty(settings.GetErrors(nameof(settings.WalletName)).Cast<string>());

		page.Actions.Single(a => a.Title == "Rename").Command.Execute(null);
		var rename = Assert.IsType<WalletRenameViewModel>(main.CompactDialogScreen.CurrentPage);
		// A whitespace-only name must also be refused.
		rename.NewWalletName = " ";
		rename.NextCommand!.Execute(null);
		Assert.NotEmpty(rename.GetErrors(nameof(rename.NewWalletName)).Cast<string>());

		var newName = $"Renamed {Guid.NewGuid():N}";
		rename.NewWalletName = newName;
		rename.NextCommand.Execute(null);
		// Success closes the compact dialog and removes the old name. The new name must load from
		// the manager, follow the nav bar selection, and show up in a fresh MainViewModel, so the
		// rename is persisted beyond this view model.
		Assert.Null(main.CompactDialogScreen.CurrentPage);
		Assert.False(Services.WalletManager.Exists(oldName));
		Assert.Equal(newName, Services.WalletManager.Load(newName).Name);
		Assert.Equal(newName, main.NavBar.SelectedWallet!.Name);
		Assert.Contains(newName, new MainViewModel().NavBar.Wallets.Select(w => w.Name));
	}

	[AvaloniaFact]
	public async Task RecoveryWordsVerifyOnlyWhenTheyMakeTheWallet()
	{
		var (main, page, words) = await OpenWalletAsync();
		// Two rounds: the wallet's own words must report "are right", and a fresh random mnemonic
		// must report "don't match". Each round goes through the password dialog and then a
		// message dialog. The message is dismissed so the next round starts with no dialog open.
		foreach (var (typed, expected) in new[] { (words, "are right"), (new Mnemonic(Wordlist.English, WordCount.Twelve), "don't match") })
		{
			// A new view model per round, so ConfirmationWords starts empty.
			var verify = new WalletVerifyRecoveryWordsViewModel(page.WalletModel!.Wallet);
			foreach (var word in typed.Words)
			{
				verify.ConfirmationWords.Add(word);
			}

			verify.NextCommand!.Execute(null);
			var password = await WaitForDialogAsync<PasswordAuthDialogViewModel>(main);
			password.Password = "pw";
			password.NextCommand!.Execute(null);
			var result = await WaitForDialogAsync<MessageDialogViewModel>(main);
			Assert.Contains(expected, result.Message);
			result.NextCommand!.Execute(null);
		}
	}

	[AvaloniaFact]
	public async Task PrivateKeysShowOnlyAfterTheRightPassword()
	{
		var (main, page, words) = await OpenWalletAsync();
		var info = new WalletInfoViewModel(page.WalletModel!.Wallet);
		// The expected account public key is derived independently from the mnemonic with the
		// passphrase "pw", along the SegWit account path for the service network.
		var path = WalletKeys.AccountKeyPath(GalvaRen.Wallets.ScriptType.SegWit, Services.Network);
		Assert.Equal(words.DeriveExtKey("pw").Derive(path).Neuter().ToString(Services.Network), info.SegWitExtendedAccountPublicKey);
		Assert.Null(info.ExtendedAccountPrivateKey);

		// While the keys are hidden, CancelCommand is expected to bring up the password dialog;
		// once they are shown, the same command hides them again.
		info.CancelCommand.Execute(null);
		var password = await WaitForDialogAsync<PasswordAuthDialogViewModel>(main);
		password.Password = "wrong";
		password.NextCommand!.Execute(null);
		// A wrong password leaves the dialog open with errors and the private key still null.
		await WaitAsync(() => password.HasErrors);
		Assert.True(password.HasErrors);
		Assert.Null(info.ExtendedAccountPrivateKey);

		password.Password = "pw";
		password.NextCommand.Execute(null);
		await WaitAsync(() => info.ShowSensitiveKeys);
		Assert.Equal(words.DeriveExtKey("pw").Derive(path).ToString(Services.Network), info.ExtendedAccountPrivateKey);

		info.CancelCommand.Execute(null);
		Assert.False(info.ShowSensitiveKeys);
		Assert.Null(info.ExtendedAccountPrivateKey);
	}

	[AvaloniaFact]
	public async Task StatsCountTheFundedWallet()
	{
		var (main, page, _) = await OpenWalletAsync();
		var wallet = page.WalletModel!.Wallet;
		var chain = (LocalChain)Services.Blockchain;
		// The first payment is mined, so it counts as confirmed (0.01). The second is paid
		// afterwards and never mined, so it stays unconfirmed (0.02), for a 0.03 total.
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false)), Money.Coins(0.01m));
		chain.Mine();
		page.WalletModel.Synchronize();
		// A new receive key for each payment gives two used addresses.
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false)), Money.Coins(0.02m));
		page.WalletModel.Synchronize();

		page.Actions.Single(a => a.Title == "Wallet Stats").Command.Execute(null);
		var stats = Assert.IsType<WalletStatsViewModel>(main.DialogScreen.CurrentPage);
		await WaitAsync(() => stats.Model.TotalTransactionCount == 2);
		Assert.Equal(2, stats.Model.CoinCount);
		Assert.Equal(Money.Coins(0.01m), stats.Model.ConfirmedBalance.Btc);
		Assert.Equal(Money.Coins(0.02m), stats.Model.UnconfirmedBalance.Btc);
		Assert.Equal(Money.Coins(0.03m), stats.Model.Balance.Btc);
		Assert.Equal((2, 0, 2), (stats.Model.TotalTransactionCount, stats.Model.CoinjoinTransactionCount, stats.Model.NonCoinjoinTransactionCount));
		Assert.Equal(2, stats.Model.UsedAddressCount);
		// Clean addresses are the wallet file's keys minus the two that were paid. For example,
		// with 21 keys the count must be 19.
		Assert.Equal(wallet.File.Keys.Count - 2, stats.Model.CleanAddressCount);
	}
}
