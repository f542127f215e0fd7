/*
 * Checks the backup by asking for three randomly chosen positions of BackupWords, in rising order,
 * from a shuffled list of all the words. Each word picked from the list fills the first slot not
 * yet confirmed. Next creates the wallet and is enabled only once every slot holds its expected
 * word without error.
 */
using System.Reactive.Linq;
using System.Security.Cryptography;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

/// <summary>
/// Asks for a few of the backup words, in order, to prove they were written down.
/// </summary>
public class ConfirmRecoveryWordsViewModel : RoutableViewModel
{
	private const int ConfirmationCount = 3;

	private RecoveryWordViewModel? _wrongPick;

	public ConfirmRecoveryWordsViewModel(WalletCreationOptions options)
	{
		Title = "Confirm Recovery Words";
		EnableBack = true;
		EnableCancel = true;

		var words = options.BackupWords;
		// Positions are shuffled with random keys, three are kept, then sorted. For example, drawn
		// positions 6, 1, 9 become 1, 6, 9 and are shown as #2, #7, #10.
		SelectedWords = Enumerable.Range(0, words.Length)
			.OrderBy(_ => RandomNumberGenerator.GetInt32(int.MaxValue)).Take(ConfirmationCount).Order()
			.Select(i => new ConfirmationWordViewModel(i + 1, words[i])).ToList();
		WordList = words.Select((word, i) => new RecoveryWordViewModel(i + 1, word))
			.OrderBy(_ => RandomNumberGenerator.GetInt32(int.MaxValue)).ToList();
		Caption = $"Select the words #{string.Join(", #", SelectedWords.Select(w => w.Index))} in this order.";

		foreach (var word in WordList)
		{
			word.WhenAnyValue(x => x.IsSelected).Where(selected => selected).Subscribe(_ => Pick(word));
		}

		var allConfirmed = Observable.Merge(SelectedWords.Select(w => w.WhenAnyValue(x => x.Text, x => x.HasError)))
			.Select(_ => SelectedWords.All(w => w.IsConfirmed))
			.StartWith(false);
		NextCommand = ReactiveCommand.CreateFromTask(() => options.CreateWalletAsync(this), allConfirmed);
	}

	public IReadOnlyList<RecoveryWordViewModel> WordList { get; }

	public IReadOnlyList<ConfirmationWordViewModel> SelectedWords { get; }

	private void Pick(RecoveryWordViewModel word)
	{
		if (SelectedWords.FirstOrDefault(w => !w.IsConfirmed) is not { } slot)
		{
			word.IsSelected = false;
			return;
		}

		// A wrong pick stays marked until the next pick, as its word may be asked for later.
		if (_wrongPick is not null)
		{
			_wrongPick.HasError = false;
			_wrongPick.IsSelected = false;
		}

		slot.Text = word.Word;
		slot.HasError = word.Word != slot.Expected;
		word.HasError = slot.HasError;
		// A right word is disabled so it can't be picked twice. A wrong one stays enabled and is
		// unmarked on the next pick.
		word.IsEnabled = slot.HasError;
		_wrongPick = slot.HasError ? word : null;
	}
}
