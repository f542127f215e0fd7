/*
 * Privacy tile. On every balance change it re-reads the wallet's coins and sums, in BTC as doubles
 * for the bar, the total, the amount at or above the anonymity-score target, and the amount scored
 * above 1. Alongside these sums it derives the private amount and its percentage as text.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.Models.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.Tiles;

/// <summary>
/// How much of the balance is private (anonymity score at the wallet's target), semi-private or not private.
/// </summary>
public class PrivacyControlTileViewModel : ViewModelBase
{
	private Amount _privateAmount = Amount.Zero;
	private string _percentText = "0 %";

	public PrivacyControlTileViewModel(IWalletModel wallet)
	{
		var coins = wallet.Balances.Select(_ => wallet.Wallet.Coins);
		// The target is read once here, so a later change to it is not seen by this tile.
		var target = wallet.Wallet.File.CoinJoin.AnonScoreTarget;
		TotalAmount = coins.Select(c => Sum(c.Select(x => x.Amount)));
		FullyPrivateAmount = coins.Select(c => Sum(c.Where(x => x.AnonymityScore >= target).Select(x => x.Amount)));
		// Semi-private counts every coin scoring above 1, including the fully private ones.
		SemiPrivateAmount = coins.Select(c => Sum(c.Where(x => x.AnonymityScore > 1).Select(x => x.Amount)));
		ShowPrivacyBar = TotalAmount.Select(t => t > 0);
		wallet.Balances.Subscribe(_ =>
		{
			var all = wallet.Wallet.Coins;
			var privateCoins = all.Where(x => x.AnonymityScore >= target).Select(x => x.Amount).Sum();
			var total = all.Select(x => x.Amount).Sum();
			PrivateAmount = new Amount(privateCoins);
			// The percentage is an integer, truncated, and a zero total shows 0 % instead of
			// dividing by zero. For example, 0.3 private of 0.9 BTC gives 33 %.
			PercentText = $"{(total == Money.Zero ? 0 : (int)(100m * privateCoins.Satoshi / total.Satoshi))} %";
			// HasPrivateBalance is computed from PrivateAmount, so its change is raised by hand.
			this.RaisePropertyChanged(nameof(HasPrivateBalance));
		});
	}

	public bool HasPrivateBalance => PrivateAmount.Btc > Money.Zero;

	public Amount PrivateAmount
	{
		get => _privateAmount;
		private set => this.RaiseAndSetIfChanged(ref _privateAmount, value);
	}

	public string PercentText
	{
		get => _percentText;
		private set => this.RaiseAndSetIfChanged(ref _percentText, value);
	}

	public IObservable<bool> ShowPrivacyBar { get; }

	public IObservable<double> TotalAmount { get; }

	public IObservable<double> SemiPrivateAmount { get; }

	public IObservable<double> FullyPrivateAmount { get; }

	/// <summary>
	/// The privacy details screen the tile would open is not part of the program.
	/// </summary>
	public ICommand? ShowDetailsCommand => null;

	private static double Sum(IEnumerable<Money> amounts) => (double)amounts.Sum().ToDecimal(MoneyUnit.BTC);
}
