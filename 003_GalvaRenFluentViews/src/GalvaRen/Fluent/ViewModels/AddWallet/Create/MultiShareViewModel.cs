/*
 * Shows one generated share at a time, with CurrentShare as a one-based index into options.Shares.
 * Next opens the page for the following share, or the confirmation page after the last one.
 */
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.Create;

/// <summary>
/// Shows share number CurrentShare to write down, then the next one.
/// </summary>
public class MultiShareViewModel : RoutableViewModel
{
	public MultiShareViewModel(WalletCreationOptions options, int currentShare)
	{
		Title = "Multi-share Backup";
		EnableBack = true;
		EnableCancel = true;
		CurrentShare = currentShare;
		TotalShares = options.Shares.Count;
		// For example, with 3 shares, CurrentShare 2 shows Shares[1].
		MnemonicWords = options.Shares[currentShare - 1].Select((word, i) => new RecoveryWordViewModel(i + 1, word)).ToList();
		NextCommand = ReactiveCommand.Create(() => Navigate().To(currentShare < TotalShares
			? new MultiShareViewModel(options, currentShare + 1)
			: new ConfirmRecoveryWordsViewModel(options)));
	}

	public int CurrentShare { get; }

	public int TotalShares { get; }

	public IReadOnlyList<RecoveryWordViewModel> MnemonicWords { get; }
}
