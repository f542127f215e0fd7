/*
 * A history row for a wallet transaction. Its speed-up flags are fixed when the row is made. Its
 * commands open the details page (the coinjoin page for coinjoins) or build a fee bump and open
 * its confirmation dialog.
 */
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.Details;
using GalvaRen.Fluent.ViewModels.Wallets.Home.History.Features;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.HistoryItems;

public class TransactionHistoryItemViewModel : HistoryItemViewModelBase
{
	public TransactionHistoryItemViewModel(IWalletModel wallet, TransactionModel transaction) : base(transaction)
	{
		// A speed-up is offered only when both the model's flag and FeeBumper allow it.
		CanBeSpedUp = transaction.CanSpeedUpTransaction && FeeBumper.CanSpeedUp(wallet.Wallet, transaction.WalletTransaction);
		HasBeenSpedUp = FeeBumper.HasBeenSpedUp(wallet.Wallet, transaction.WalletTransaction);
		ShowDetailsCommand = ReactiveCommand.Create(() => RoutableViewModel.NavigateTo(transaction.Type == TransactionType.Coinjoin ? new CoinJoinsDetailsViewModel(wallet, transaction) : new TransactionDetailsViewModel(wallet, transaction), NavigationTarget.DialogScreen));
		SpeedUpTransactionCommand = ReactiveCommand.Create(() => OpenFeeBump("Speed Up Transaction", () =>
			new SpeedUpTransactionDialogViewModel(wallet.Wallet, FeeBumper.SpeedUp(wallet.Wallet, transaction.WalletTransaction, NextBlockFeeRate()))));
		CancelTransactionCommand = ReactiveCommand.Create(() => OpenFeeBump("Cancel Transaction", () =>
			new CancelTransactionDialogViewModel(wallet.Wallet, FeeBumper.Cancel(wallet.Wallet, transaction.WalletTransaction, NextBlockFeeRate()))));
	}

	public override bool CanBeSpedUp { get; }

	public override bool HasBeenSpedUp { get; }

	/// <summary>
	/// Both bumps aim at the estimate of the lowest block target, the quickest confirmation
	/// offered.
	/// </summary>
	private static NBitcoin.FeeRate NextBlockFeeRate() => Services.FeeRateProvider.GetFeeEstimates().MinBy(e => e.Key).Value;

	/// <summary>
	/// The bump is built inside create, so an InvalidOperationException thrown while building it
	/// lands here. It then shows as a compact error dialog in place of the fee-bump dialog.
	/// </summary>
	private static void OpenFeeBump(string title, Func<FeeBumpDialogViewModel> create)
	{
		try
		{
			RoutableViewModel.NavigateTo(create(), NavigationTarget.DialogScreen);
		}
		catch (InvalidOperationException ex)
		{
			RoutableViewModel.NavigateTo(new ShowErrorDialogViewModel(ex.Message, title, "The transaction can't be built."), NavigationTarget.CompactDialogScreen);
		}
	}
}
