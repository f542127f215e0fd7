using System.Reactive.Linq;
using NBitcoin;

namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// An amount of bitcoin with its value in USD at the current exchange rate.
/// </summary>
public class Amount(Money btc)
{
	public static readonly Amount Zero = new(Money.Zero);

	public Money Btc { get; } = btc;

	public IObservable<bool> HasBalance => Observable.Return(Btc != Money.Zero);

	public IObservable<decimal> UsdValue => Services.UsdExchangeRate.Select(rate => Btc.ToDecimal(MoneyUnit.BTC) * rate);
}
