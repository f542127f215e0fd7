using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// Asks before the wallet reads all its transactions from the chain again.
/// </summary>
public class ResyncWalletDialogViewModel : DialogViewModelBase<bool>
{
	public ResyncWalletDialogViewModel()
	{
		Title = "Resync Wallet";
		Caption = "The wallet forgets which of its addresses were used and reads all its transactions from the chain again.";
		EnableCancel = true;
		NextCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Normal, true));
	}
}
