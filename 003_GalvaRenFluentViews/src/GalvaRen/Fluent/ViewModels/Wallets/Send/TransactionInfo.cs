using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// The payment the send pages fill in step by step.
/// </summary>
public class TransactionInfo(IWalletModel model)
{
	public IWalletModel Model { get; } = model;

	public Wallet Wallet => Model.Wallet;

	public BitcoinAddress Destination { get; set; } = null!;

	public Money Amount { get; set; } = Money.Zero;

	public IReadOnlyList<string> Labels { get; set; } = [];

	public FeeRate FeeRate { get; set; } = new(1m);

	/// <summary>
	/// The coins the payment may spend; null for any of the wallet's.
	/// </summary>
	public IReadOnlyList<WalletCoin>? AllowedCoins { get; set; }

	/// <summary>
	/// Hand-picked coins are all spent.
	/// </summary>
	public bool IsManualSelection { get; set; }

	public BuiltPayment Build() => PaymentBuilder.Build(Wallet, Destination, Amount, FeeRate, AllowedCoins, IsManualSelection, sign: false);
}
