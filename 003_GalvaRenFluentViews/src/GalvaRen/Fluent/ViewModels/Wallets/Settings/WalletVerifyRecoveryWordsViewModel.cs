/*
 * Lets the user type recovery words and checks them against an open wallet. The next command first
 * builds a checksummed mnemonic from the typed words, then asks for the wallet's password in a
 * dialog, and runs the comparison off the UI thread before showing the result. A match navigates
 * back. A mismatch keeps the user on this page, and a cancelled password dialog returns with no
 * message.
 */
using System.Collections.ObjectModel;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// Checks typed recovery words, with the password as their passphrase, against the wallet's master key.
/// </summary>
public class WalletVerifyRecoveryWordsViewModel : RoutableViewModel
{
	public WalletVerifyRecoveryWordsViewModel(Wallet wallet)
	{
		Title = "Verify Recovery Words";
		EnableBack = true;
		EnableCancel = true;
		// Any change to the words clears the error left by an earlier failed attempt.
		ConfirmationWords.CollectionChanged += (_, _) => SetError(nameof(ConfirmationWords), null);
		NextCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			if (!TryGetMnemonic(out var mnemonic))
			{
				SetError(nameof(ConfirmationWords), "These are not valid recovery words: check their number and order.");
				return;
			}

			var password = await NavigateDialogAsync(new PasswordAuthDialogViewModel(wallet.File, "The password is the passphrase of the recovery words."), NavigationTarget.CompactDialogScreen);
			if (password.Kind != DialogResultKind.Normal)
			{
				return;
			}

			// IsRecoveredBy runs on the thread pool so the UI thread stays free while it works.
			var isMatch = await Task.Run(() => wallet.IsRecoveredBy(mnemonic, password.Result!));
			await NavigateDialogAsync(new MessageDialogViewModel(Title, isMatch
				? "The recovery words are right: with the password they recover this wallet."
				: "The recovery words don't match this wallet."), NavigationTarget.CompactDialogScreen);
			if (isMatch)
			{
				Navigate().Back();
			}
		});
	}

	public ObservableCollection<string> ConfirmationWords { get; } = [];

	/// <summary>
	/// The whole English word list, offered as completions.
	/// </summary>
	public IEnumerable<string> Suggestions { get; } = Wordlist.English.GetWords();

	private bool TryGetMnemonic(out Mnemonic mnemonic)
	{
		try
		{
			// Bad input may surface as one of the caught exceptions or as a false IsValidChecksum;
			// both lead to false.
			mnemonic = new Mnemonic(string.Join(' ', ConfirmationWords), Wordlist.English);
			return mnemonic.IsValidChecksum;
		}
		catch (Exception ex) when (ex is FormatException or ArgumentException or NotSupportedException)
		{
			// The out value is meaningful only when true is returned.
			mnemonic = null!;
			return false;
		}
	}
}
