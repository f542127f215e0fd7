/*
 * Drives the add-wallet dialogs through three paths: recovery words, SLIP-39 shares, and
 * connecting a hardware wallet. UntilAsync polls a condition up to 100 times, 20 ms apart (about
 * two seconds), running queued UI work between checks. The other helpers build on it: NameAsync
 * opens the dialog, picks a path and enters a name, and FinishAsync steps through the password and
 * coinjoin profile pages and then loads the saved file. Each case derives the expected keys
 * independently and compares them with the recovered account keys and the first receive address.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Crypto;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.AddWallet;
using GalvaRen.Fluent.ViewModels.AddWallet.HardwareWallet;
using GalvaRen.Fluent.ViewModels.CoinJoinProfiles;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Models;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Tests;

[Collection("Hardware wallet device")]
public class RecoverWalletTests
{
	/// <summary>
	/// This returns quietly when time runs out; callers then assert the state, so a timeout
	/// surfaces as a failed assertion.
	/// </summary>
	private static async Task UntilAsync(Func<bool> condition)
	{
		for (var i = 0; i < 100 && !condition(); i++)
		{
			await Task.Delay(20);
			// RunJobs executes work queued on the UI dispatcher, such as navigation, which would
			// otherwise not run between the checks.
			Dispatcher.UIThread.RunJobs();
		}
	}

	private static async Task<T> WaitForAsync<T>(NavigationStack stack)
	{
		await UntilAsync(() => stack.CurrentPage is T);
		return Assert.IsType<T>(stack.CurrentPage);
	}

	/// <summary>
	/// Presses Next on the page and waits until the stack shows a page of type T.
	/// </summary>
	private static async Task<T> NextAsync<T>(RoutableViewModel page, NavigationStack stack)
	{
		page.NextCommand!.Execute(null);
		return await WaitForAsync<T>(stack);
	}

	/// <summary>
	/// The command selector picks the add-wallet path; the name page comes before the page of type
	/// T.
	/// </summary>
	private static async Task<T> NameAsync<T>(MainViewModel main, Func<AddWalletPageViewModel, System.Windows.Input.ICommand> command, string name)
	{
		main.NavBar.Actions.Single(a => a.Title == "Add Wallet").Command.Execute(null);
		command(Assert.IsType<AddWalletPageViewModel>(main.DialogScreen.CurrentPage)).Execute(null);
		var namePage = await WaitForAsync<WalletNamePageViewModel>(main.DialogScreen);
		namePage.WalletName = name;
		return await NextAsync<T>(namePage, main.DialogScreen);
	}

	/// <summary>
	/// A null password skips the password dialog, as the hardware wallet path does.
	/// </summary>
	private static async Task<WalletFile> FinishAsync(RoutableViewModel page, MainViewModel main, string name, string? password = "pass")
	{
		if (password is not null)
		{
			var dialog = await NextAsync<CreatePasswordDialogViewModel>(page, main.DialogScreen);
			// Both fields get the same value so the confirmation matches.
			dialog.Password = dialog.ConfirmPassword = password;
			page = dialog;
		}

		var profiles = await NextAsync<CoinJoinProfilesViewModel>(page, main.DialogScreen);
		profiles.NextCommand!.Execute(null);
		// The wallet must be listed in the nav bar as soon as the profiles page is confirmed.
		Assert.Contains(main.NavBar.Wallets, w => w.Name == name);
		return Services.WalletManager.Load(name);
	}

	/// <summary>
	/// Derives the first external address, path 0/0 under the account xpub, as native segwit on
	/// Main.
	/// </summary>
	private static string FirstReceiveAddress(WalletFile wallet) =>
		ExtPubKey.Parse(wallet.AccountKeys[0].ExtPubKey, Network.Main).Derive(new KeyPath("0/0")).PubKey.GetAddress(ScriptPubKeyType.Segwit, Network.Main).ToString();

	[AvaloniaFact]
	public async Task RecoveryWordsGiveTheOriginalKeysAndUnknownWordsAreRefused()
	{
		// A zero delay keeps the final added-wallet page from holding up the flow.
		AddedWalletPageViewModel.Delay = TimeSpan.Zero;
		var mnemonic = new Mnemonic(Wordlist.English, WordCount.Twelve);
		var original = WalletKeys.Create("Original", mnemonic.DeriveExtKey("pass"), "pass", Network.Main);
		var main = new MainViewModel();
		var name = $"Recovered {Guid.NewGuid():N}";
		var page = await NameAsync<RecoverWalletViewModel>(main, p => p.RecoverWalletCommand, name);

		page.Mnemonics.Add("foo");
		// A word outside the word list is reported by name.
		Assert.Equal("\"foo\" is not a recovery word.", Assert.Single(page.GetErrors(nameof(page.Mnemonics)).Cast<string>()));
		page.Mnemonics.Clear();
		foreach (var word in mnemonic.Words.SkipLast(1))
		{
			page.Mnemonics.Add(word);
		}

		// Eleven of twelve words are not enough, so Next is disabled until the last word is added.
		Assert.False(page.NextCommand!.CanExecute(null));
		page.Mnemonics.Add(mnemonic.Words[^1]);
		Assert.True(page.NextCommand!.CanExecute(null));
		Assert.Empty(page.GetErrors(nameof(page.Mnemonics)));
		Assert.Equal(1, page.CheckmarkOpacity);

		page.AdvancedRecoveryOptionsDialogCommand.Execute(null);
		var options = await WaitForAsync<AdvancedRecoveryOptionsViewModel>(main.CompactDialogScreen);
		// A gap limit of 5 is refused and the dialog stays open; 50 is accepted and closes it.
		options.MinGapLimit = 5;
		options.NextCommand!.Execute(null);
		Assert.Same(options, main.CompactDialogScreen.CurrentPage);
		options.MinGapLimit = 50;
		options.NextCommand!.Execute(null);
		Assert.False(main.CompactDialogScreen.IsDialogOpen);

		var wallet = await FinishAsync(page, main, name);
		// FinishAsync enters "pass", the same passphrase the original was derived with, so equal
		// keys show the password serves as the recovery passphrase.
		Assert.Equal(original.AccountKeys, wallet.AccountKeys);
		Assert.Equal(FirstReceiveAddress(original), FirstReceiveAddress(wallet));
		Assert.Equal(50, wallet.MinGapLimit);
	}

	[AvaloniaFact]
	public async Task TwoOfThreeSharesGiveTheOriginalKeysWithTheirPassphraseAndInvalidSharesAreRefused()
	{
		AddedWalletPageViewModel.Delay = TimeSpan.Zero;
		// Sixteen random bytes form a 128-bit master secret.
		var secret = new byte[16];
		Random.Shared.NextBytes(secret);
		// Three shares, any two of which recover the secret with passphrase "pass".
		var shares = Slip39.Generate(secret, 2, 3, "pass");
		// The expected wallet uses the secret directly as the BIP32 seed.
		var original = WalletKeys.Create("Original", ExtKey.CreateFromSeed(secret), "pass", Network.Main);
		var main = new MainViewModel();
		var name = $"Shares {Guid.NewGuid():N}";
		var page = await NameAsync<RecoverMultiShareWalletViewModel>(main, p => p.RecoverMultiShareWalletCommand, name);

		void Enter(string share)
		{
			page.Mnemonics.Clear();
			foreach (var word in share.Split(' '))
			{
				page.Mnemonics.Add(word);
			}
		}

		string Error() => Assert.Single(page.GetErrors(nameof(page.Mnemonics)).Cast<string>());

		// Swapping words 5 and 6 keeps every word valid but breaks the share's checksum.
		var words = shares[0].Split(' ');
		(words[5], words[6]) = (words[6], words[5]);
		Enter(string.Join(' ', words));
		Assert.False(page.IsMnemonicsValid);
		page.NextCommand!.Execute(null);
		Assert.Contains("checksum", Error());

		Enter(shares[0]);
		Assert.True(page.IsMnemonicsValid);
		page.NextCommand!.Execute(null);
		// An accepted share clears the input for the next one.
		Assert.Empty(page.Mnemonics);
		Assert.Equal("Share accepted. 1 more share is needed.", page.Caption);

		// A new Generate call makes a separate set of shares, so its share is refused as belonging
		// to another backup.
		Enter(Slip39.Generate(secret, 2, 3)[1]);
		page.NextCommand!.Execute(null);
		Assert.Equal("This share belongs to another backup.", Error());
		Enter(shares[0]);
		page.NextCommand!.Execute(null);
		Assert.Equal("This share was entered already.", Error());

		// The third share completes two of three; FinishAsync presses Next to submit it.
		Enter(shares[2]);
		var wallet = await FinishAsync(page, main, name);
		Assert.Equal(original.AccountKeys, wallet.AccountKeys);
		Assert.Equal(FirstReceiveAddress(original), FirstReceiveAddress(wallet));
	}

	[AvaloniaFact]
	public async Task TheDeviceIsFoundAndAddedAsAWatchOnlyWallet()
	{
		AddedWalletPageViewModel.Delay = TimeSpan.Zero;
		var mnemonic = new Mnemonic(Wordlist.English, WordCount.Twelve);
		var main = new MainViewModel();
		var name = $"Device {Guid.NewGuid():N}";
		// No device is configured yet, so the search reports that none was found.
		Services.Config.HardwareWalletDevice = null;
		Services.Config.Save();
		main.NavBar.Actions.Single(a => a.Title == "Add Wallet").Command.Execute(null);
		Assert.IsType<AddWalletPageViewModel>(main.DialogScreen.CurrentPage).ConnectHardwareWalletCommand.Execute(null);
		var connect = await WaitForAsync<ConnectHardwareWalletViewModel>(main.DialogScreen);
		await UntilAsync(() => connect.Caption is not null);
		Assert.StartsWith("No hardware wallet was found.", connect.Caption);
		// The configured device name is offered as the detected wallet's name.
		Services.Config.HardwareWalletDevice = new HardwareWalletDeviceSetting(name, mnemonic.ToString());
		Services.Config.Save();
		try
		{
			var detected = await NextAsync<DetectedHardwareWalletViewModel>(connect, main.DialogScreen);
			Assert.Equal((name, WalletType.Hardware), (detected.WalletName, detected.Type));
			// Declining the detected device returns to the connect page, from which it can be
			// found again.
			detected.NoCommand.Execute(null);
			Assert.Same(connect, main.DialogScreen.CurrentPage);

			detected = await NextAsync<DetectedHardwareWalletViewModel>(connect, main.DialogScreen);
			var namePage = await NextAsync<WalletNamePageViewModel>(detected, main.DialogScreen);
			Assert.Equal(name, namePage.WalletName);
			// A hardware wallet gets no password, so that dialog is skipped.
			var wallet = await FinishAsync(namePage, main, name, password: null);

			Assert.IsType<HardwareWalletViewModel>(main.NavBar.Wallets.Single(w => w.Name == name));
			var masterKey = mnemonic.DeriveExtKey();
			Assert.Equal(WalletType.Hardware, wallet.Type);
			// No encrypted master key is stored, so the wallet is watch-only.
			Assert.Null(wallet.EncryptedMasterKey);
			Assert.Equal(masterKey.GetPublicKey().GetHDFingerPrint().ToString(), wallet.MasterFingerprint);
			// The expected account key is 84'/0'/0' from the mnemonic with no passphrase, neutered
			// and printed for Main.
			Assert.Equal(masterKey.Derive(new KeyPath("84'/0'/0'")).Neuter().ToString(Network.Main), wallet.AccountKeys[0].ExtPubKey);
		}
		finally
		{
			// The device setting is cleared even on failure, so other tests in the collection are
			// unaffected.
			Services.Config.HardwareWalletDevice = null;
			Services.Config.Save();
		}
	}
}
