/*
 * Reads the typed recovery words into a mnemonic after every change to the list. Next is enabled
 * only while the words form a valid mnemonic, and the checkmark dims otherwise. Next hands that
 * mnemonic to the options and starts the password step and wallet creation; the advanced dialog
 * can change the gap limit before that.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// The recovery words of the wallet to recover, typed one after another.
/// </summary>
public class RecoverWalletViewModel : RoutableViewModel
{
	private const int MaxWords = 24;

	private Mnemonic? _mnemonic;

	public RecoverWalletViewModel(WalletCreationOptions options)
	{
		Title = "Enter recovery words";
		EnableBack = true;
		EnableCancel = true;

		// The Select runs once per subscriber, so ReadMnemonic is called twice per change: once
		// for the stored mnemonic and checkmark, and once for Next's enabled state.
		var changed = Observable.FromEventPattern(Mnemonics, nameof(Mnemonics.CollectionChanged)).Select(_ => ReadMnemonic());
		changed.Subscribe(mnemonic =>
		{
			_mnemonic = mnemonic;
			this.RaisePropertyChanged(nameof(CheckmarkOpacity));
		});

		NextCommand = ReactiveCommand.CreateFromTask(
			() =>
			{
				options.Mnemonic = _mnemonic;
				return options.CreateWalletAsync(this);
			},
			changed.Select(mnemonic => mnemonic is not null).StartWith(false));

		AdvancedRecoveryOptionsDialogCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			var result = await NavigateDialogAsync(new AdvancedRecoveryOptionsViewModel(options.MinGapLimit), NavigationTarget.CompactDialogScreen);
			if (result.Kind == DialogResultKind.Normal)
			{
				options.MinGapLimit = result.Result;
			}
		});
	}

	public ObservableCollection<string> Mnemonics { get; } = [];

	public IEnumerable<string> Suggestions { get; } = Wordlist.English.GetWords();

	public double CheckmarkOpacity => _mnemonic is null ? 0.1 : 1;

	public ICommand AdvancedRecoveryOptionsDialogCommand { get; }

	/// <summary>
	/// The mnemonic the words form, or null; a word not in the list is refused with a message.
	/// </summary>
	private Mnemonic? ReadMnemonic()
	{
		var unknown = Mnemonics.FirstOrDefault(word => !Wordlist.English.WordExists(word, out _));
		SetError(nameof(Mnemonics), unknown is not null ? $"\"{unknown}\" is not a recovery word."
			: Mnemonics.Count > MaxWords ? $"There are at most {MaxWords} recovery words."
			: null);
		// Only 12, 15, 18, 21 or 24 words can form a mnemonic. For example, 13 known words give no
		// error message but still leave Next disabled.
		if (unknown is not null || Mnemonics.Count is not (12 or 15 or 18 or 21 or 24))
		{
			return null;
		}

		var mnemonic = new Mnemonic(string.Join(' ', Mnemonics), Wordlist.English);
		// A wrong checksum also yields null, without a message.
		return mnemonic.IsValidChecksum ? mnemonic : null;
	}
}
