/*
 * Takes a snapshot of a wallet's coin, balance, transaction and address figures when it is built.
 * Each stored value is read once, in its initializer, and does not follow later changes; the two
 * derived counts subtract from those snapshots.
 */
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// Counts and totals of a wallet's coins, transactions and addresses.
/// </summary>
public class WalletStatsModel(Wallet wallet, IReadOnlyList<TransactionModel> transactions)
{
	public int CoinCount { get; } = wallet.Coins.Count;

	public Amount ConfirmedBalance { get; } = new(wallet.Coins.Where(c => c.IsConfirmed).Select(c => c.Amount).Sum());

	public Amount UnconfirmedBalance { get; } = new(wallet.Coins.Where(c => !c.IsConfirmed).Select(c => c.Amount).Sum());

	public Amount Balance { get; } = new(wallet.Balance);

	public int TotalTransactionCount { get; } = transactions.Count;

	public int CoinjoinTransactionCount { get; } = transactions.Count(t => t.Type is TransactionType.Coinjoin or TransactionType.CoinjoinGroup);

	public int NonCoinjoinTransactionCount => TotalTransactionCount - CoinjoinTransactionCount;

	public int TotalAddressCount { get; } = wallet.File.Keys.Count;

	public int UsedAddressCount { get; } = wallet.File.Keys.Count(k => k.IsUsed);

	/// <summary>
	/// Clean means not marked used: for example, 20 keys with 7 used give 13.
	/// </summary>
	public int CleanAddressCount => TotalAddressCount - UsedAddressCount;
}
