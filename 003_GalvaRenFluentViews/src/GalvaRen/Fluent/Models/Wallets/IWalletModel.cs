/*
 * The wallet views' data: name, underlying wallet, pushed balance and history updates, and a sync
 * request.
 */
using GalvaRen.Wallets;

namespace GalvaRen.Fluent.Models.Wallets;

public interface IWalletModel
{
	string Name { get; }

	Wallet Wallet { get; }

	IObservable<Amount> Balances { get; }

	IObservable<IReadOnlyList<TransactionModel>> Transactions { get; }

	void Synchronize();
}
