/*
 * Builds a fixed snapshot of one wallet transaction for the details dialog: amount, destinations,
 * fee and fee rate, confirmation state, labels, raw hex, and a row for each input and output.
 * Everything is worked out once in the constructor from the wallet and the transaction model, and
 * every property is get-only, so nothing changes while the dialog is open. Next clears the
 * navigation stack.
 */
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets.Transactions.Inputs;
using GalvaRen.Fluent.ViewModels.Wallets.Transactions.Outputs;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.Details;

/// <summary>
/// Everything about one transaction of the wallet, as it stood when the details were opened.
/// </summary>
public class TransactionDetailsViewModel : RoutableViewModel
{
	public TransactionDetailsViewModel(IWalletModel walletModel, TransactionModel model)
	{
		var wallet = walletModel.Wallet;
		var transaction = model.WalletTransaction;
		var tx = transaction.Transaction;
		// Maps each wallet key's script to the key, so outputs can be matched to the wallet's own
		// keys by ScriptPubKey, both for the destinations and for the output rows.
		var keys = wallet.File.Keys.ToDictionary(wallet.GetScript);
		Title = "Transaction Details";
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());

		TransactionId = model.Id;
		DateString = model.Date.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
		Amount = new Amount(transaction.Amount.Abs());
		AmountText = transaction.Amount < Money.Zero ? "Amount sent" : "Amount received";
		// When the wallet spent its own inputs and some outputs are not its own, the destinations
		// are those foreign outputs, as in a payment. Otherwise, as in a receive or a transfer to
		// itself, the wallet's own outputs are shown. For example, with 3 outputs of which 1 is
		// the wallet's, the other 2 are listed.
		var destinations = transaction.IsOwnInputs && transaction.OwnOutputs.Count < tx.Outputs.Count
			? tx.Outputs.Where(o => !keys.ContainsKey(o.ScriptPubKey))
			: tx.Outputs.Where(o => keys.ContainsKey(o.ScriptPubKey));
		// Scripts that have no address form give null, and OfType drops them.
		DestinationAddresses = destinations.Select(o => o.ScriptPubKey.GetDestinationAddress(wallet.Network)?.ToString()).OfType<string>().ToList();
		DestinationAddressesText = string.Join(", ", DestinationAddresses);

		// The stored fee is used first, and FeeBumper's figure is the fallback. If both are null,
		// the fee and fee rate are hidden and held as zero.
		var fee = transaction.Fee ?? FeeBumper.TransactionFee(wallet, tx);
		IsFeeVisible = IsFeeRateVisible = fee is not null;
		Fee = new Amount(fee ?? Money.Zero);
		FeeRate = fee is null ? FeeRate.Zero : new FeeRate(fee, tx.GetVirtualSize());

		IsConfirmed = transaction.IsConfirmed;
		Confirmations = transaction.Confirmations;
		BlockHeight = transaction.Height ?? 0;
		if (!IsConfirmed && fee is not null)
		{
			// Takes the smallest block target whose estimate is at or below this fee rate. If none
			// qualifies, -1 leaves ConfirmationTime null. For example, estimates {1: 20, 3: 8, 6:
			// 4} at 10 sat/vB give 3 blocks, shown as 30 minutes.
			var blocks = Services.FeeRateProvider.GetFeeEstimates().Where(e => e.Value <= FeeRate).Select(e => e.Key).DefaultIfEmpty(-1).Min();
			ConfirmationTime = blocks > 0 ? TimeSpan.FromMinutes(10 * blocks) : null;
		}

		IsConfirmationTimeVisible = ConfirmationTime is not null;
		Labels = model.Labels;
		IsLabelsVisible = Labels.Count > 0;
		TransactionHex = tx.ToHex();

		InputList = new InputsCoinListViewModel(tx.Inputs.Select(input =>
		{
			var spent = FeeBumper.GetSpentOutput(wallet, input.PrevOut);
			var coin = wallet.AllCoins.GetValueOrDefault(input.PrevOut);
			// Address and amount come from the spent output when it can be found. The anonymity
			// score is given only for inputs that are the wallet's own coins.
			return new InputsCoinViewModel(spent?.ScriptPubKey.GetDestinationAddress(wallet.Network), spent?.Value, coin is null ? null : (int)coin.AnonymityScore);
		}).ToList());
		OutputList = new OutputsCoinListViewModel(tx.Outputs.Select(output =>
		{
			var key = keys.GetValueOrDefault(output.ScriptPubKey);
			// An output counts as own when its script matches a wallet key, and as change when
			// that key is internal.
			return new OutputsCoinViewModel(output.ScriptPubKey.GetDestinationAddress(wallet.Network), output.Value, key is not null, key?.IsInternal == true);
		}).ToList());
	}

	public string TransactionId { get; }

	public string DateString { get; }

	public string AmountText { get; }

	public Amount Amount { get; }

	public List<string> DestinationAddresses { get; }

	public string DestinationAddressesText { get; }

	public bool IsFeeVisible { get; }

	public Amount Fee { get; }

	public bool IsFeeRateVisible { get; }

	public FeeRate FeeRate { get; }

	public bool IsConfirmed { get; }

	public int Confirmations { get; }

	public bool IsConfirmationTimeVisible { get; }

	public TimeSpan? ConfirmationTime { get; }

	public int BlockHeight { get; }

	public bool IsLabelsVisible { get; }

	public IReadOnlyList<string> Labels { get; }

	public string TransactionHex { get; }

	public InputsCoinListViewModel InputList { get; }

	public OutputsCoinListViewModel OutputList { get; }
}
