/*
 * A history table row that wraps one transaction model, showing its date in local time. The
 * speed-up flags default to false and the three commands to null, so a derived row sets only what
 * it offers.
 */
using System.Windows.Input;
using GalvaRen.Fluent.Models.Wallets;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.HistoryItems;

/// <summary>
/// A row of the history table and the actions it offers.
/// </summary>
public abstract class HistoryItemViewModelBase(TransactionModel transaction) : ViewModelBase
{
	public TransactionModel Transaction { get; } = transaction;

	public bool IsChild { get; init; }

	public string DateString => Transaction.Date.ToLocalTime().ToString("yyyy-MM-dd HH:mm");

	public virtual bool CanBeSpedUp => false;

	public virtual bool HasBeenSpedUp => false;

	public ICommand? SpeedUpTransactionCommand { get; protected init; }

	public ICommand? CancelTransactionCommand { get; protected init; }

	public ICommand? ShowDetailsCommand { get; protected init; }
}
