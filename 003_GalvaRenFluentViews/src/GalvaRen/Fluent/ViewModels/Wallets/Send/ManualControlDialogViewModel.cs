/*
 * Lets the user pick by hand which coins a payment spends and returns the chosen coins when Next
 * is pressed. A CoinListViewModel holds the wallet's coins, with any earlier choice already
 * selected. Each change of its selected amount recomputes HasSelection, which enables Next. The
 * toggle command selects every coin when none is selected and clears them all otherwise.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Wallets.Coins;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// Coins picked by hand; the payment spends exactly these.
/// </summary>
public class ManualControlDialogViewModel : DialogViewModelBase<IReadOnlyList<WalletCoin>>
{
	private bool _hasSelection;

	public ManualControlDialogViewModel(Wallet wallet, IEnumerable<WalletCoin>? selected)
	{
		Title = "Send - Choose coins";
		EnableBack = true;
		EnableCancel = true;
		CoinList = new CoinListViewModel(wallet, selected);
		SelectedAmount = CoinList.SelectedAmount;
		// Each emission of the selected amount only signals that the selection changed; the coin
		// count is read back from the list.
		CoinList.SelectedAmount.Subscribe(_ => HasSelection = CoinList.SelectedCoins.Count > 0);
		ToggleSelectionCommand = ReactiveCommand.Create(() => CoinList.SelectAll(CoinList.SelectedCoins.Count == 0));
		NextCommand = ReactiveCommand.Create(() => Close(DialogResultKind.Normal, CoinList.SelectedCoins), this.WhenAnyValue(x => x.HasSelection));
	}

	public CoinListViewModel CoinList { get; }

	public ICommand ToggleSelectionCommand { get; }

	public bool HasSelection
	{
		get => _hasSelection;
		set => this.RaiseAndSetIfChanged(ref _hasSelection, value);
	}

	public IObservable<Amount> SelectedAmount { get; }
}
