using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using GalvaRen.Logging;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// An opened wallet as the UI sees it: its balance and history, refreshed from the chain.
/// </summary>
[AutoInterface]
public class WalletModel : IWalletModel
{
	private readonly BehaviorSubject<Amount> _balances = new(Amount.Zero);
	private readonly BehaviorSubject<IReadOnlyList<TransactionModel>> _transactions = new([]);

	public WalletModel(Wallet wallet)
	{
		Wallet = wallet;
		// Published only when something changed, so the rows of the history stay put between changes.
		string? last = null;
		wallet.Synchronized += (_, _) => RxApp.MainThreadScheduler.Schedule(() =>
		{
			var state = $"{wallet.File.TransactionKinds.Count};{string.Join(";", wallet.Transactions.Select(t => $"{t.Id}:{t.Confirmations}:{t.Labels.Count}"))}";
			if (state == last)
			{
				return;
			}

			last = state;
			_balances.OnNext(new Amount(wallet.Balance));
			_transactions.OnNext(wallet.Transactions.Select(t => new TransactionModel(t, GetTransactionType(t))).ToList());
		});
	}

	public string Name => Wallet.File.Name;

	public Wallet Wallet { get; }

	public IObservable<Amount> Balances => _balances;

	public IObservable<IReadOnlyList<TransactionModel>> Transactions => _transactions;

	/// <summary>
	/// Reads the wallet's transactions from the chain; the status icon shows whether that worked.
	/// </summary>
	public void Synchronize()
	{
		try
		{
			Wallet.Synchronize();
			Services.BackendStatus.OnNext(true);
		}
		catch (Exception ex)
		{
			Logger.LogWarning($"Synchronizing {Name} failed: {ex.Message}");
			Services.BackendStatus.OnNext(false);
		}
	}

	private TransactionType GetTransactionType(WalletTransaction transaction)
	{
		if (Wallet.File.TransactionKinds.TryGetValue(transaction.Id.ToString(), out var kind) && Enum.TryParse<TransactionType>(kind, out var type))
		{
			return type;
		}

		return transaction.IsOwnInputs
			? transaction.OwnOutputs.Count == transaction.Transaction.Outputs.Count ? TransactionType.SelfTransferTransaction : TransactionType.OutgoingTransaction
			: transaction.OwnInputCount > 0 ? TransactionType.Coinjoin
			: TransactionType.IncomingTransaction;
	}
}
