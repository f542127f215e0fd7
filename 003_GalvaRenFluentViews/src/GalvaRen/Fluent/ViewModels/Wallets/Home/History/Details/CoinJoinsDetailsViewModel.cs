using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Coinjoins;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.Details;

/// <summary>
/// A coinjoin of the wallet: its inputs and outputs (the wallet's own with their anonymity scores) and what it cost the wallet.
/// </summary>
public class CoinJoinsDetailsViewModel : RoutableViewModel
{
	public CoinJoinsDetailsViewModel(IWalletModel walletModel, TransactionModel model)
	{
		var wallet = walletModel.Wallet;
		var transaction = model.WalletTransaction;
		var tx = transaction.Transaction;
		Title = "Coinjoin Details";
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());

		TransactionIds = [model.Id];
		Date = model.Date.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		Status = transaction.IsConfirmed ? $"Confirmed ({transaction.Confirmations} confirmation{(transaction.Confirmations == 1 ? "" : "s")})" : "Pending";
		InputList = CoinjoinCoinListViewModel.ForInputs(wallet, tx);
		OutputList = CoinjoinCoinListViewModel.ForOutputs(wallet, tx);
		CoinJoinFeeAmount = new Amount(wallet.File.CoinJoinCosts.TryGetValue(model.Id, out var cost) ? Money.Satoshis(cost) : -transaction.Amount);

		if (!transaction.IsConfirmed && InputList.Coins.All(c => c.Amount > Money.Zero))
		{
			var feeRate = new FeeRate(InputList.Coins.Select(c => c.Amount).Sum() - tx.TotalOut, tx.GetVirtualSize());
			var blocks = Services.FeeRateProvider.GetFeeEstimates().Where(e => e.Value <= feeRate).Select(e => e.Key).DefaultIfEmpty(-1).Min();
			ConfirmationTime = blocks > 0 ? TimeSpan.FromMinutes(10 * blocks) : null;
		}
	}

	public IReadOnlyList<string> TransactionIds { get; }

	public int TxCount => TransactionIds.Count;

	public string Date { get; }

	public string Status { get; }

	public CoinjoinCoinListViewModel InputList { get; }

	public CoinjoinCoinListViewModel OutputList { get; }

	/// <summary>
	/// What the coinjoin cost the coins that joined: their share of the mining fee and the payments made in it.
	/// </summary>
	public Amount CoinJoinFeeAmount { get; }

	public TimeSpan? ConfirmationTime { get; }

	public bool IsConfirmationTimeVisible => ConfirmationTime is not null;
}
