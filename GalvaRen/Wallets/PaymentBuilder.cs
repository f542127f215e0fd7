using NBitcoin;

namespace GalvaRen.Wallets;

/// <summary>
/// A payment built from the wallet's coins: the transaction, the coins it spends and its change back to the wallet.
/// </summary>
/// <summary>
/// VirtualSize is the signed transaction's, estimated while it isn't signed yet.
/// </summary>
public record BuiltPayment(Transaction Transaction, IReadOnlyList<WalletCoin> SpentCoins, Money Fee, Money Change, int VirtualSize)
{
	public FeeRate FeeRate => new(Fee, VirtualSize);
}

public static class PaymentBuilder
{
	/// <summary>
	/// The address for the network; throws FormatException with the reason otherwise.
	/// </summary>
	public static BitcoinAddress ParseAddress(string text, Network network)
	{
		try
		{
			return BitcoinAddress.Create(text.Trim(), network);
		}
		catch (Exception ex) when (ex is FormatException or ArgumentException)
		{
			throw new FormatException(
				Network.GetNetworks().Any(n => n != network && IsAddressOf(text.Trim(), n))
					? $"This is no {network.Name} address."
					: "This is no valid Bitcoin address.");
		}
	}

	/// <summary>
	/// Pays the amount to the destination at the fee rate from the allowed coins (all the wallet's by default),
	/// the change going to a fresh internal key; with spendAll every allowed coin is spent.
	/// Throws InvalidOperationException when the coins can't pay the amount and the fee.
	/// </summary>
	public static BuiltPayment Build(Wallet wallet, BitcoinAddress destination, Money amount, FeeRate feeRate, IEnumerable<WalletCoin>? allowedCoins = null, bool spendAll = false, bool sign = true)
	{
		if (amount <= Money.Zero)
		{
			throw new InvalidOperationException("The amount must be more than zero.");
		}

		var coins = (allowedCoins ?? wallet.Coins).ToList();
		var changeKey = wallet.GetNextKey(wallet.File.PreferredScriptType, isInternal: true);
		var changeScript = wallet.GetScript(changeKey);
		var builder = wallet.CreateTransactionBuilder(coins);
		if (spendAll)
		{
			builder.SetCoinSelector(new AllCoinsSelector());
		}

		builder.Send(destination, amount).SetChange(changeScript).SendEstimatedFees(feeRate);
		Transaction tx;
		try
		{
			tx = builder.BuildTransaction(sign && !wallet.IsWatchOnly);
		}
		catch (NotEnoughFundsException)
		{
			throw new InvalidOperationException($"The coins hold {coins.Select(c => c.Amount).Sum().ToDecimal(MoneyUnit.BTC)} BTC, not enough for {amount.ToDecimal(MoneyUnit.BTC)} BTC and the fee.");
		}

		var byOutpoint = coins.ToDictionary(c => c.Coin.Outpoint);
		var spent = tx.Inputs.Select(i => byOutpoint[i.PrevOut]).ToList();
		var change = tx.Outputs.Where(o => o.ScriptPubKey == changeScript).Select(o => o.Value).Sum();
		var size = sign && !wallet.IsWatchOnly ? tx.GetVirtualSize() : builder.EstimateSize(tx, true);
		return new BuiltPayment(tx, spent, spent.Select(c => c.Amount).Sum() - tx.TotalOut, change, size);
	}

	/// <summary>
	/// Signs the payment's inputs with the wallet's keys.
	/// </summary>
	public static Transaction Sign(Wallet wallet, BuiltPayment payment) =>
		wallet.CreateTransactionBuilder(payment.SpentCoins).SignTransaction(payment.Transaction);

	/// <summary>
	/// The payment as a PSBT with the key paths of its inputs, for a hardware wallet to sign.
	/// </summary>
	public static PSBT CreatePsbt(Wallet wallet, BuiltPayment payment)
	{
		var psbt = PSBT.FromTransaction(payment.Transaction, wallet.Network).AddCoins(payment.SpentCoins.Select(c => (ICoin)c.Coin).ToArray());
		var fingerprint = HDFingerprint.Parse(wallet.File.MasterFingerprint);
		foreach (var coin in payment.SpentCoins)
		{
			var input = psbt.Inputs.FindIndexedInput(coin.Coin.Outpoint)!;
			var path = new RootedKeyPath(fingerprint, wallet.GetKeyPath(coin.Key));
			var pubKey = wallet.GetPubKey(coin.Key);
			if (coin.Key.ScriptType == ScriptType.SegWit)
			{
				input.AddKeyPath(pubKey, path);
			}
			else
			{
				input.TaprootInternalKey = pubKey.TaprootInternalKey;
				input.HDTaprootKeyPaths.Add(pubKey.TaprootInternalKey.AsTaprootPubKey(), new TaprootKeyPath(path));
			}
		}

		return psbt;
	}

	private static bool IsAddressOf(string text, Network network)
	{
		try
		{
			BitcoinAddress.Create(text, network);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	private sealed class AllCoinsSelector : ICoinSelector
	{
		public IEnumerable<ICoin> Select(IEnumerable<ICoin> coins, IMoney target) => coins;
	}
}
