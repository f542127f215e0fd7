/*
 * Lists the BackupWords with one-based positions for writing down. Next goes to the confirmation
 * page with the same options, so the words asked for there are these.
 */
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

/// <summary>
/// Shows the generated recovery words to write down.
/// </summary>
public class RecoveryWordsViewModel : RoutableViewModel
{
	public RecoveryWordsViewModel(WalletCreationOptions options)
	{
		Title = "Recovery Words";
		Caption = "Write down these words in the correct order and store them in a safe place. They are needed to recover your wallet.";
		EnableBack = true;
		EnableCancel = true;
		// Positions start at one, matching the numbers the confirmation page's caption uses.
		MnemonicWords = options.BackupWords.Select((word, i) => new RecoveryWordViewModel(i + 1, word)).ToList();
		NextCommand = ReactiveCommand.Create(() => Navigate().To(new ConfirmRecoveryWordsViewModel(options)));
	}

	public IReadOnlyList<RecoveryWordViewModel> MnemonicWords { get; }
}
