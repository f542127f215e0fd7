/*
 * Edits which wallet coins stay out of coinjoin; the choice is stored in the wallet file as
 * outpoint strings. The coin list opens with the stored exclusions selected. While the client is
 * active, any change to a coin is undone by putting back its stored state, the toggle command is
 * disabled and Save does nothing. Client state changes are scheduled on the main thread to rerun
 * Update. Update refreshes IsCoinjoining and, while the client is active, resets every selection.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.CoinJoin;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Coins;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// The coins marked never to join a coinjoin, kept in the wallet file when Done is pressed.
/// They can't be changed while the wallet is coinjoining.
/// </summary>
public class ExcludedCoinsViewModel : RoutableViewModel
{
	private readonly Wallet _wallet;
	private readonly CoinJoinClient _client;
	private bool _hasSelection;
	private bool _isCoinjoining;

	public ExcludedCoinsViewModel(Wallet wallet, CoinJoinClient client)
	{
		_wallet = wallet;
		_client = client;
		Title = "Excluded Coins";
		CoinList = new CoinListViewModel(wallet, wallet.Coins.Where(IsExcluded));
		CoinList.SelectedAmount.Subscribe(_ => HasSelection = CoinList.SelectedCoins.Count > 0);
		foreach (var coin in CoinList.Coins)
		{
			// Skip(1) ignores the value emitted on subscribe, and the revert runs on the main
			// thread after the user's change.
			coin.WhenAnyValue(x => x.IsSelected).Skip(1).Where(_ => IsCoinjoining).ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ => coin.IsSelected = IsExcluded(coin.Coin));
		}

		var canChange = this.WhenAnyValue(x => x.IsCoinjoining).Select(coinjoining => !coinjoining);
		ToggleSelectionCommand = ReactiveCommand.Create(() => CoinList.SelectAll(CoinList.SelectedCoins.Count == 0), canChange);
		NextCommand = ReactiveCommand.Create(() =>
		{
			Save();
			Navigate().Clear();
		});
		// Update sets bound properties, so it is scheduled on the main thread scheduler.
		client.StateChanged += (_, _) => RxApp.MainThreadScheduler.Schedule(Update);
		Update();
	}

	public CoinListViewModel CoinList { get; }

	public ICommand ToggleSelectionCommand { get; }

	public bool HasSelection
	{
		get => _hasSelection;
		set => this.RaiseAndSetIfChanged(ref _hasSelection, value);
	}

	public bool IsCoinjoining
	{
		get => _isCoinjoining;
		private set => this.RaiseAndSetIfChanged(ref _isCoinjoining, value);
	}

	private void Save()
	{
		if (IsCoinjoining)
		{
			return;
		}

		// Replaces the whole stored list with the current selection.
		_wallet.File.CoinJoin.ExcludedCoins = CoinList.SelectedCoins.Select(c => c.Coin.Outpoint.ToString()).ToList();
		_wallet.Save();
	}

	private bool IsExcluded(WalletCoin coin) => _wallet.File.CoinJoin.ExcludedCoins.Contains(coin.Coin.Outpoint.ToString());

	private void Update()
	{
		IsCoinjoining = _client.IsActive;
		if (IsCoinjoining)
		{
			foreach (var coin in CoinList.Coins)
			{
				coin.IsSelected = IsExcluded(coin.Coin);
			}
		}
	}
}
