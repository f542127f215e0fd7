/*
 * Walks the add-wallet dialog through its view models, from the nav bar action to the closed
 * dialog, and checks that it stops on a taken name, a wrong recovery word and mismatched
 * passwords. It then checks that the saved wallet file keeps neither the master key nor the words
 * in plain text, and that only the chosen password opens it. The second test checks multi-share
 * validation, and that any two of three shares with the passphrase rebuild the master key.
 * NextAsync carries each step because some page changes land only after queued UI-thread jobs run.
 */
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Crypto;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.AddWallet;
using GalvaRen.Fluent.ViewModels.AddWallet.Create;
using GalvaRen.Fluent.ViewModels.CoinJoinProfiles;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Tests;

public class AddWalletTests
{
	/// <summary>
	/// Runs Next, then polls up to 100 times with 20 ms gaps, about two seconds, running UI-thread
	/// jobs each time until the stack shows a page of type T. If no such page comes, Assert.IsType
	/// fails the test.
	/// </summary>
	private static async Task<T> NextAsync<T>(RoutableViewModel page, NavigationStack stack)
	{
		page.NextCommand!.Execute(null);
		for (var i = 0; i < 100 && stack.CurrentPage is not T; i++)
		{
			await Task.Delay(20);
			Dispatcher.UIThread.RunJobs();
		}

		return Assert.IsType<T>(stack.CurrentPage);
	}

	[AvaloniaFact]
	public async Task RecoveryWordsWalletIsCreatedFromNameToNavBar()
	{
		// A zero delay keeps the added-wallet page from holding the flow up in the test.
		AddedWalletPageViewModel.Delay = TimeSpan.Zero;
		var main = new MainViewModel();
		var dialog = main.DialogScreen;
		// A random name keeps runs apart in the shared wallet folder. Registering "Taken" plus
		// that name first sets up the duplicate-name rejection below.
		var name = $"Wallet {Guid.NewGuid():N}";
		Services.WalletManager.Add(new WalletFile { Name = "Taken" + name });

		main.NavBar.Actions.Single(a => a.Title == "Add Wallet").Command.Execute(null);
		var namePage = Assert.IsType<AddWalletPageViewModel>(dialog.CurrentPage);
		namePage.CreateWalletCommand.Execute(null);
		var walletName = Assert.IsType<WalletNamePageViewModel>(dialog.CurrentPage);
		walletName.WalletName = "Taken" + name;
		walletName.NextCommand!.Execute(null);
		// A taken name leaves the page in place and records a validation error instead of
		// navigating.
		Assert.Same(walletName, dialog.CurrentPage);
		Assert.NotEmpty(walletName.GetErrors(nameof(WalletNamePageViewModel.WalletName)).Cast<string>());

		walletName.WalletName = name;
		var backupType = await NextAsync<WalletBackupTypeViewModel>(walletName, dialog);
		var recoveryWords = await NextAsync<RecoveryWordsViewModel>(backupType, dialog);
		var words = recoveryWords.MnemonicWords.Select(w => w.Word).ToArray();
		var confirm = await NextAsync<ConfirmRecoveryWordsViewModel>(recoveryWords, dialog);

		var first = confirm.SelectedWords[0];
		// Putting a word that differs from the first slot's expected word into the first slot must
		// flag that slot and disable Next.
		var wrong = confirm.WordList.First(w => w.Word != first.Expected);
		wrong.IsSelected = true;
		Assert.True(first.HasError);
		Assert.False(confirm.NextCommand!.CanExecute(null));
		foreach (var slot in confirm.SelectedWords)
		{
			// The IsEnabled filter skips buttons already used, so a word that appears twice in the
			// mnemonic is picked once per slot.
			confirm.WordList.First(w => w.Word == slot.Expected && w.IsEnabled).IsSelected = true;
		}

		var password = await NextAsync<CreatePasswordDialogViewModel>(confirm, dialog);
		password.Password = "pass";
		password.ConfirmPassword = "other";
		password.NextCommand!.Execute(null);
		// Password and confirmation differ, so Next keeps this page current.
		Assert.Same(password, dialog.CurrentPage);
		password.ConfirmPassword = "pass";
		var profiles = await NextAsync<CoinJoinProfilesViewModel>(password, dialog);
		// The private profile is picked, and the RedCoinIsolation check further down depends on
		// that choice.
		profiles.DefaultCoinJoinProfile = profiles.CoinJoinProfiles.OfType<PrivateCoinJoinProfileViewModel>().Single();
		profiles.NextCommand!.Execute(null);

		Assert.False(dialog.IsDialogOpen);
		Assert.Contains(main.NavBar.Wallets, w => w.Name == name);
		var file = File.ReadAllText(Path.Combine(Services.WalletManager.WalletsDir, name + ".json"));
		var wallet = Services.WalletManager.Load(name);
		var masterKey = new Mnemonic(string.Join(' ', words)).DeriveExtKey("pass");
		// The file on disk must contain neither the master key string nor the first two recovery
		// words side by side.
		Assert.DoesNotContain(masterKey.ToString(Network.Main), file);
		Assert.DoesNotContain(words[0] + " " + words[1], file);
		Assert.Equal(masterKey.ToString(Network.Main), WalletKeys.GetMasterKey(wallet, "pass").ToString(Network.Main));
		Assert.Equal(WalletKeys.Create(name, masterKey, "pass", Network.Main).AccountKeys, wallet.AccountKeys);
		Assert.True(wallet.CoinJoin.RedCoinIsolation);
		// The stored keys open only with "pass". Any other password throws a
		// CryptographicException.
		Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => WalletKeys.GetMasterKey(wallet, "wrong"));
	}

	[AvaloniaFact]
	public async Task MultiShareOptionsMakeSharesThatCombineWithThePassphraseToTheSeed()
	{
		var options = new WalletCreationOptions { WalletName = "Shares" };
		// Two shares with a threshold of three cannot work, so Threshold must report an error.
		var page = new NewWalletMultiShareOptionsViewModel(options) { Shares = 2, Threshold = 3 };
		Assert.NotEmpty(page.GetErrors(nameof(page.Threshold)).Cast<string>());

		page.Shares = 3;
		page.Threshold = 2;
		RoutableViewModel.NavigateTo(page, NavigationTarget.DialogScreen);
		var share = await NextAsync<MultiShareViewModel>(page, NavigationState.Instance.DialogScreen);

		Assert.Equal(3, share.TotalShares);
		var masterKey = options.GetMasterKey("P").ToString(Network.Main);
		// The passphrase feeds into the key, so "P" and "Q" give different master keys.
		Assert.NotEqual(masterKey, options.GetMasterKey("Q").ToString(Network.Main));
		// Covers every two-of-three pair of shares. Each pair with passphrase "P" must rebuild the
		// same seed.
		foreach (var pair in new[] { (0, 1), (0, 2), (1, 2) })
		{
			var combined = Slip39.Combine([string.Join(' ', options.Shares[pair.Item1]), string.Join(' ', options.Shares[pair.Item2])], "P");
			Assert.Equal(masterKey, ExtKey.CreateFromSeed(combined).ToString(Network.Main));
		}
	}
}
