using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Wallets.Coins;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.CoinControl;

/// <summary>
/// Changes the coins of a payment being previewed; the payment is then built from exactly these.
/// </summary>
public class SelectCoinsDialogViewModel : DialogViewModelBase<IReadOnlyList<WalletCoin>>
{
	public SelectCoinsDialogViewModel(Wallet wallet, IEnumerable<WalletCoin> selected)
	{
		Title = "Coins to spend";
		EnableBack = true;
		EnableCancel = true;
		CoinList = new CoinListViewModel(wallet, selected);
		NextCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Normal, CoinList.SelectedCoins));
	}

	public CoinListViewModel CoinList { get; }
}
