/*
 * Lists the wallet's unspent coins, largest first, marking those in the given selection by
 * outpoint. The sort entries reorder the same collection in place, and SelectedAmount recomputes
 * the total whenever any coin's IsSelected changes. Each item derives its display values, privacy
 * class and coinjoin exclusion from the coin and the wallet's settings.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using GalvaRen.Fluent.Controls.Sorting;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.CoinControl.Core;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Coins;

/// <summary>
/// The wallet's unspent coins to pick from, sortable, with the picked amount.
/// </summary>
public class CoinListViewModel : ViewModelBase
{
	public CoinListViewModel(Wallet wallet, IEnumerable<WalletCoin>? selected = null)
	{
		// Matched by outpoint, so coins from another load of the wallet still match.
		var chosen = selected?.Select(c => c.Coin.Outpoint).ToHashSet() ?? [];
		Coins = new ObservableCollection<CoinItemViewModel>(wallet.Coins.OrderByDescending(c => c.Amount).Select(c => new CoinItemViewModel(c, wallet) { IsSelected = chosen.Contains(c.Coin.Outpoint) }));
		// An unconfirmed coin sorts as int.MaxValue, so ascending puts the oldest coins first and
		// unconfirmed ones last.
		Sortables =
		[
			Sortable("Amount", c => c.Coin.Amount.Satoshi),
			Sortable("Anonymity score", c => c.Coin.AnonymityScore),
			Sortable("Confirmations", c => c.Coin.Height ?? int.MaxValue),
			Sortable("Labels", c => string.Join(", ", c.Labels)),
		];
		// StartWith gives a first total before any change, e.g. two preselected coins show their
		// sum at once; Coins is fixed after this, so the merged subscriptions cover every item.
		SelectedAmount = Coins.Select(c => c.WhenAnyValue(x => x.IsSelected)).Merge().StartWith(false)
			.Select(_ => new Amount(SelectedCoins.Select(c => c.Amount).Sum()));
	}

	public ObservableCollection<CoinItemViewModel> Coins { get; }

	public IEnumerable<ISortableItem> Sortables { get; }

	public IReadOnlyList<WalletCoin> SelectedCoins => Coins.Where(c => c.IsSelected).Select(c => c.Coin).ToList();

	public IObservable<Amount> SelectedAmount { get; }

	public void SelectAll(bool selected)
	{
		foreach (var coin in Coins)
		{
			coin.IsSelected = selected;
		}
	}

	private SortableItem Sortable<T>(string name, Func<CoinItemViewModel, T> key) =>
		new(name, ReactiveCommand.Create(() => Sort(Coins.OrderBy(key))), ReactiveCommand.Create(() => Sort(Coins.OrderByDescending(key))));

	private void Sort(IEnumerable<CoinItemViewModel> order)
	{
		var sorted = order.ToList();
		for (var i = 0; i < sorted.Count; i++)
		{
			// Moves each item to its place in turn; items before i are already placed, so the same
			// instances keep their state.
			Coins.Move(Coins.IndexOf(sorted[i]), i);
		}
	}
}

public class CoinItemViewModel : CoinControlItemViewModelBase
{
	public CoinItemViewModel(WalletCoin coin, Wallet wallet)
	{
		Coin = coin;
		Amount = new Amount(coin.Amount);
		Address = wallet.GetAddress(coin.Key).ToString();
		AmountToolTip = Address;
		AnonymityScore = (int)Math.Floor(coin.AnonymityScore);
		IsConfirmed = coin.IsConfirmed;
		// Tip minus height plus one, e.g. tip 100 and height 100 give 1; an unconfirmed coin gives
		// 0.
		var confirmations = coin.Height is { } height ? wallet.Chain.TipHeight - height + 1 : 0;
		ConfirmationStatus = $"{confirmations} confirmation{(confirmations == 1 ? "" : "s")}";
		// Any type other than SegWit is shown as Taproot.
		ScriptType = coin.Key.ScriptType == GalvaRen.Wallets.ScriptType.SegWit ? new CoinScriptType("Native SegWit", "SW") : new CoinScriptType("Taproot", "TR");
		Labels = coin.Key.Labels;
		// Private at or above the wallet's target; semi-private from 2 up to below it, e.g. target
		// 5 and score 3 is semi-private.
		IsPrivate = coin.AnonymityScore >= wallet.File.CoinJoin.AnonScoreTarget;
		IsSemiPrivate = !IsPrivate && coin.AnonymityScore >= 2;
		// The exclusion list holds outpoints as strings.
		IsExcludedFromCoinJoin = wallet.File.CoinJoin.ExcludedCoins.Contains(coin.Coin.Outpoint.ToString());
	}

	public WalletCoin Coin { get; }

	public string Address { get; }
}
