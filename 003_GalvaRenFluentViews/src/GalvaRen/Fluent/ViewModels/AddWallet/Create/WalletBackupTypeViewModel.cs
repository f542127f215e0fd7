/*
 * Offers the two backup kinds, with recovery words selected first. Next with multi-share goes to
 * its options page. Otherwise a new twelve-word English mnemonic is made for the options and its
 * words are shown.
 */
using GalvaRen.Fluent.Models;
using GalvaRen.Fluent.ViewModels.Navigation;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

public class WalletBackupTypeViewModel : RoutableViewModel
{
	public static readonly WalletBackupType RecoveryWords = new("Recovery words", "A list of 12 words that restores the whole wallet.", "Recommended for most users.");
	public static readonly WalletBackupType MultiShare = new("Multi-share backup", "The secret split into shares, of which a chosen number restores the wallet.");

	private WalletBackupType _selectedItem = RecoveryWords;

	public WalletBackupTypeViewModel(WalletCreationOptions options)
	{
		Title = "Backup Type";
		EnableBack = true;
		EnableCancel = true;
		NextCommand = ReactiveCommand.Create(() =>
		{
			if (SelectedItem == MultiShare)
			{
				Navigate().To(new NewWalletMultiShareOptionsViewModel(options));
			}
			else
			{
				// A fresh mnemonic is made each time Next runs here, so going back and on again
				// shows new words.
				options.Mnemonic = new Mnemonic(Wordlist.English, WordCount.Twelve);
				Navigate().To(new RecoveryWordsViewModel(options));
			}
		});
	}

	public IReadOnlyList<WalletBackupType> WalletBackupTypes { get; } = [RecoveryWords, MultiShare];

	public WalletBackupType SelectedItem
	{
		get => _selectedItem;
		set => this.RaiseAndSetIfChanged(ref _selectedItem, value);
	}
}
