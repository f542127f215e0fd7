using GalvaRen.Wallets;

namespace GalvaRen.Fluent.Models.Wallets;

public enum TransactionStatus
{
	Confirmed,
	Pending
}

public enum TransactionType
{
	IncomingTransaction,
	OutgoingTransaction,
	SelfTransferTransaction,
	Coinjoin,
	CoinjoinGroup,
	Cancellation,
	CPFP
}

/// <summary>
/// A transaction of the wallet as the history shows it.
/// </summary>
public class TransactionModel(WalletTransaction transaction, TransactionType type)
{
	public WalletTransaction WalletTransaction { get; } = transaction;

	public string Id => WalletTransaction.Id.ToString();

	public Amount Amount { get; } = new(transaction.Amount);

	public TransactionStatus Status => WalletTransaction.IsConfirmed ? TransactionStatus.Confirmed : TransactionStatus.Pending;

	public TransactionType Type { get; } = type;

	public string ConfirmedTooltip => WalletTransaction.IsConfirmed ? $"{WalletTransaction.Confirmations} confirmation{(WalletTransaction.Confirmations == 1 ? "" : "s")}" : "Pending";

	public IReadOnlyList<string> Labels => WalletTransaction.Labels;

	public DateTimeOffset Date => WalletTransaction.FirstSeen;

	public bool IsCancellation => Type == TransactionType.Cancellation;

	/// <summary>
	/// Only a transaction the wallet sent, still unconfirmed, can be replaced by one paying the wallet back.
	/// </summary>
	public bool CanCancelTransaction => !WalletTransaction.IsConfirmed && WalletTransaction.IsOwnInputs && Type is not (TransactionType.Cancellation or TransactionType.CPFP);

	public bool CanSpeedUpTransaction => !WalletTransaction.IsConfirmed;
}
